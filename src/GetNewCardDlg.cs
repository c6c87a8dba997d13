/// <summary>
/// A BaseUI subclass with an empty body; nothing is overridden.
/// </summary>
public class GetNewCardDlg : BaseUI
{
}
