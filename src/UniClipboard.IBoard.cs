/// <summary>
/// Clipboard contract: set text and read it back, with each implementation deciding where the text
/// lives.
/// </summary>
internal interface IBoard
{
	void SetText(string str);
	string GetText();
}
