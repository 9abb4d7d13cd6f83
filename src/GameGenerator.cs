/*
 * Creates the GameController singleton from the assigned instance, then destroys its own
 * GameObject.
 */
using UnityEngine;

public class GameGenerator : SingletonMonoBehaviour<GameGenerator>
{
    public GameController controller;

    private void Awake()
    {
        SingletonMonoBehaviour<GameController>.MakeInstance(controller);
        Destroy(gameObject);
    }
}
