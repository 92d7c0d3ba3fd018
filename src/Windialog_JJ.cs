/// <summary>
/// Shows the JJ round's win for a few seconds, as the STW game does.
/// </summary>
public class Windialog_JJ : Windialog_STW
{
}
