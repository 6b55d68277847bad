/*
 * Single-callback interface: implementers receive Escaped, which takes no arguments and returns
 * nothing.
 */
using UnityEngine;

public interface EscapableAction
{
    void Escaped();
}
