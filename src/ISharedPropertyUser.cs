/*
 * Callback interface whose PropertyUpdated method takes no arguments and returns nothing.
 */
using UnityEngine;

public interface ISharedPropertyUser
{
    void PropertyUpdated();
}
