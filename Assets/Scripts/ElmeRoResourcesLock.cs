using UnityEngine;

/// <summary>
/// The bookshelf's files and item list have one owner at a time: the resource manager while it moves an update in,
/// or a shelf while it reads them. A destroyed owner no longer holds the lock.
/// </summary>
public static class ElmeRoResourcesLock
{
    private static MonoBehaviour _owner;

    public static bool RequestLock(MonoBehaviour requester)
    {
        // Unity's == treats a destroyed owner as null, so the lock passes on; the current owner
        // may request it again.
        if (_owner == null || ReferenceEquals(_owner, requester))
        {
            _owner = requester;
            return true;
        }
        return false;
    }

    public static void ReleaseLock(MonoBehaviour owner)
    {
        if (ReferenceEquals(_owner, owner))
        {
            _owner = null;
        }
    }

    public static bool IsLockOwnedByMonoBehavior(MonoBehaviour monoBehaviour)
    {
        return _owner != null && ReferenceEquals(_owner, monoBehaviour);
    }
}
