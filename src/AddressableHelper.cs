/*
 * Keeps two static lists shared by every caller, one of names and one of async operation handles,
 * alongside static methods that take a name or handle.
 */
using System.Collections.Generic;
using UnityEngine.ResourceManagement.AsyncOperations;

public static class AddressableHelper
{
    static List<string> s_nameList = new List<string>();
    static List<AsyncOperationHandle> s_handleList = new List<AsyncOperationHandle>();

    public static void Allocate(string name)
    {
    }

    // Release
    public static void Release(string name)
    {
    }

    public static void AddHandle(AsyncOperationHandle h)
    {
    }

    public static void RemoveAllHandles()
    {
    }
}
