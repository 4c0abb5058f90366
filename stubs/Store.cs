// Stand-in for the app store's billing service, which can't be had here: it initialises, and answers
// every purchase unpaid; only a test's own call of AnswerPaidForTesting makes it answer paid.
using System;

public static class Store {
    static bool paid;

    public static void AnswerPaidForTesting(bool answerPaid) {
        paid = answerPaid;
    }

    public static void Initialize(Action onInitialized) {
        onInitialized();
    }

    public static void Purchase(string productId, Action<bool> onPurchased) {
        onPurchased(paid);
    }
}
