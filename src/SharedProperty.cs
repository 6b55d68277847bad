/*
 * A component that only holds a Name string.
 */
using UnityEngine;

public class SharedProperty : MonoBehaviour {
    public string Name;
}
