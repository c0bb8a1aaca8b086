/*
 * The static AgroFish flag is true while the rule runs, and Stop clears it for every reader.
 */
using System;
using UnityEngine;

[Author("Jane Doe", Version="v1.0", Email="jane.doe@studio.example")]
[Rule( IRule.Type.Agro )]
public class RuleAgro : Rule<RuleAgro>
{

  public static bool AgroFish { get; set; }
  
  public override void Start()
  {
    AgroFish = true;
  }
  
  public override void Stop()
  {
    AgroFish = false;
  }
  
   
}
