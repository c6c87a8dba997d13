/// <summary>
/// One committed move, kept in Game's history for undo and saved as JSON. The flags are ints
/// (0/1) that Global.intToBool reads; score is what the move actually changed the score by.
/// </summary>
public class MoveStep
{
    public int fromAnchorIdx;
    public int toAnchorIdx;
    public int moveCount;
    public int invert;
    public int unhide;
    public int addDeal;
    public int score;
}
