using System.Collections.Generic;

public class Ruleset
{
	IRule[] m_rules;


	public Ruleset()
	{
	}

	/// <summary>
	/// Performs actions based on the current state of the game.
	/// </summary>
	public void Update()
	{
		// Null until Deserialize runs.
		if (m_rules != null)
		{
			foreach (IRule rule in m_rules)
			{
				rule.Update();
			}
		}
	}

	/// <summary>
	/// Stops the rules.
	/// </summary>
	public void Stop()
	{
		if (m_rules != null)
		{
			foreach (IRule rule in m_rules)
			{
				rule.Stop();
			}
		}
	}

	/// <summary>
	/// Replaces any earlier rule set without stopping it. Null input leaves an empty set, so Update
	/// and Stop do nothing.
	/// </summary>
	public void Deserialize(GameMode.RuleSpec[] serRules)
	{
		// Create the ruleset.
		var rules = new List<IRule>();
		if (serRules != null)
		{
			foreach (var serRule in serRules)
			{
				var rule = IRule.Create(serRule.Type);
				// Set before Start so the rule starts with its saved value.
				rule.FloatValue = serRule.FloatValue;
				rule.Start();
				rules.Add(rule);
			}
		}
		m_rules = rules.ToArray();
	}

} // class Ruleset
