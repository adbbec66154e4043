/// <summary>
/// Held by the daily challenge end screen for the character shown in its popup; the screen uses
/// none of its members.
/// </summary>
public class PopupCharacterHandler
{
}
