/// <summary>
/// Comparison a rule applies to two integer values.
/// </summary>
public enum WMComparison { NotEqual, Equal, Less, LessEqual, Greater, GreaterEqual }
