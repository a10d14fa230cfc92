/*
 * A component that only holds a FlowHole reference; Start and Update are empty.
 */
using UnityEngine;
using Data;

public class FlowHoleDummy : MonoBehaviour
{
    public FlowHole flowHole;

    void Start()
    {

    }

    void Update()
    {

    }
}
