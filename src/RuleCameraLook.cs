/*
 * Sets the static LockDirection flag while the rule runs and clears it on Stop.
 */
using System;
using UnityEngine;

[Rule( IRule.Type.CameraLook )]
public class RuleCameraLook : Rule<RuleCameraLook>
{
  
  public static bool LockDirection { get; private set; }
  
  public override void Start()
  {
    LockDirection = true;
  }
  
  public override void Stop()
  {
    LockDirection = false;
  }
   
}
