using UnityEngine;

/// <summary>
/// Does not derive from System.Exception, so it cannot be thrown.
/// </summary>
public class LHException
{
    // 内部で使用するエラーのタイプ
    public LHException(LHExceptionType type)
    {
        LHExceptionType = type;
    }

    /// <summary>
    /// Gets or sets the LHE xception type.
    /// </summary>
    /// <value>The type of the LHE xception.</value>
    public LHExceptionType LHExceptionType
    {
        get;
        set;
    }
}
