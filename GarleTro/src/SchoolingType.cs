/// <summary>
/// What a variant schools with, as the server numbers it: a parent group, an item or a variant.
/// </summary>
public enum SchoolingType { PARENT, ITEM, VARIANT }
