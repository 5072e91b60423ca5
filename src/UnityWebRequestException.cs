/*
 * Exception type that adds nothing beyond Exception's message constructors.
 */
using System;
using UnityEngine.Networking;

public class UnityWebRequestException : Exception
{
    public UnityWebRequestException() : base() {}

    public UnityWebRequestException(string message) : base(message) {}
}
