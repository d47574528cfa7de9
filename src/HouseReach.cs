/*
 * Resets the game through the assigned StartButton whenever the sibling CharacterController2D
 * reports that the house was reached.
 */
using UnityEngine;

[RequireComponent(typeof(CharacterController2D))]
public class HouseReach : MonoBehaviour {

    public StartButton sandBoxSystem;

    void Start()
    {
        this.GetComponent<CharacterController2D>().OnHouseReached += (sender) =>
        {
            sandBoxSystem.ResetGame();
        };
    }
}
