// The score of the current game, provided by RuleCountScore (DataProvider).
public class Score
{
    public int Value;
}
