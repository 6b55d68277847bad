/*
 * A component that only holds a Name string.
 */
using UnityEngine;

public class Identity : MonoBehaviour {
    public string Name;
}
