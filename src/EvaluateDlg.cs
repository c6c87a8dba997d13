/// <summary>
/// EvaluateDlg adds nothing to BaseUI; all its behavior is inherited.
/// </summary>
public class EvaluateDlg : BaseUI
{
}
