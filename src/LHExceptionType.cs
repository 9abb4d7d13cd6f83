/// <summary>
/// LHException が持つ内部エラーのタイプ
/// </summary>
public enum LHExceptionType
{
}
