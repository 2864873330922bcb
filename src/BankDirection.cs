/// <summary>
/// Internal enum with two directions, Left and Right, plus None.
/// </summary>
enum BankDirection { Left, Right, None}
