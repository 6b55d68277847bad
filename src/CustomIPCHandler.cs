/*
 * Plug-in handlers that LocalIPCServer.Update tries for queued commands of type other.
 */
using UnityEngine;

abstract public class CustomIPCHandler
{
	public char HandleChar = 'O';
	abstract public bool HandleOther(string Command, ControlClient Client);
};
