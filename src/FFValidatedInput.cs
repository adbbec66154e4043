/// <summary>
/// The game's input field: NGUI's input, whose focus handling subclasses extend.
/// </summary>
public class FFValidatedInput : UIInput
{
}
