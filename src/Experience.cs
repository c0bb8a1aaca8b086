// The experience of the current shark, provided by RuleExperienceLevelUp (DataProvider).
public class Experience
{
    public int Value;
}
