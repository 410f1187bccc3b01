/// <summary>
/// Month names for activity dates, numbered as DateTime.Month.
/// </summary>
public enum MonthType {
	Jan = 1,
	Feb,
	Mar,
	Apr,
	May,
	Jun,
	Jul,
	Aug,
	Sep,
	Oct,
	Nov,
	Dec
}
