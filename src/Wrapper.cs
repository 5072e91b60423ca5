using System;

/// <summary>
/// JsonUtility cannot read a bare array. The payload must be an object with an "unlockables" key.
/// </summary>
[Serializable]
class Wrapper<T>
{
    public T[] unlockables;
}
