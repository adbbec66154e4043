using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Validation failure that carries the Unity object the problem came from, so logs can point at it.
/// </summary>
public class ValidationException : Exception
{
    public ValidationException(string pMessage, Object pSourceObject, ValidationException pInnerException = null)
        : base(pMessage, pInnerException)
    {
        sourceObject = pSourceObject;
    }

    /// <summary>
    ///     The asset object from which we are generated from.
    /// </summary>
    public Object sourceObject { get; private set; }

    /// <summary>
    /// Null when there is no inner exception or it is not a validation exception.
    /// </summary>
    public ValidationException innerValidationException { get { return InnerException as ValidationException; } }
}
