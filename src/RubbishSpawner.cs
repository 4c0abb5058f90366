/*
 * Spawns one random rubbish prefab as a child of this object, placed at the prefab's own position
 * offset by the spawner's position.
 */
using UnityEngine;

public class RubbishSpawner : MonoBehaviour
{
    public GameObject[] rubbish;
    void Start() {
        GameObject newRubbish = Instantiate(rubbish[Random.Range(0, rubbish.Length)]);
        newRubbish.transform.parent = gameObject.transform;
        newRubbish.transform.position = new Vector3(newRubbish.transform.position.x + gameObject.transform.position.x, newRubbish.transform.position.y + gameObject.transform.position.y);
    }
}
