/*
 * Defines the base type for gameplay rules and a registry that builds rules from their Type value.
 * Each concrete rule derives from Rule<TRule>, whose static constructor registers TRule and its
 * factory under the Type named in the class's Rule attribute; Create then looks the factory up,
 * builds a new instance and stamps its type. Rules expose Start, Update and Stop hooks and one
 * float setting, and the HasFloat attribute marks the rules that use it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Author("Jane Doe", Version="v1.0", Email="jane.doe@studio.example")]
public abstract class IRule
{
  public enum Type
  {
    LevelUpExperience,
    LevelUpDiscovery,
    FishFood,
    TimeLimit,
    CountScore,
    CountDistance,
    ShowLocationName,
    UnlockShark,
    Boost,
    LookRotate,
    RollRotate,
    SharkDistance,
    TargetReticule,
    CameraLook,
    JoypadMovement,
    FishDamage,
    HUDOverlay,
    CountFishEaten,
    CountSharkLevel,
    CountTotalGameTime,
    LevelUpFanfare,
    DisableHUDInExplore,
    FakeFishDamage,
    CanExit,
    Agro,
    OutOfBounds,
    CameraThroughObject,
    LogGameplay,
    DemoTimeLimit,
    UnlockSharkWithMissions,
    RuleNoDrainDamage,
  }
  
  private Type m_type = Type.LevelUpExperience;
  /// <summary>
  /// Per-rule parameter; RuleBoost, for example, uses it as its cooldown in seconds.
  /// </summary>
  private float m_floatValue;

  public Type RuleType
  {
    get
    {
      return m_type;
    }

    set
    {
      m_type = value;
    }
  }

  public float FloatValue
  {
    get
    {
      return m_floatValue;
    }

    set
    {
      m_floatValue = value;
    }
  }

  private class Initialiser : StaticInitialiser.Initialiser<IRule> {}
  
  protected delegate IRule RuleFactory();

  public virtual void Start()
  {
  }

  public virtual void Update() 
  {
  }
  
  public virtual void Stop()
  {
  }

  /// <summary>
  /// Maps each rule Type to the concrete class, used for attribute checks, and the factory that
  /// creates it.
  /// </summary>
  private static Dictionary< IRule.Type, KeyValuePair<System.Type, RuleFactory> > s_factories = new Dictionary<IRule.Type, KeyValuePair<System.Type, RuleFactory>>();
  
  /// <summary>
  /// Returns false both for an unregistered type and for a class without HasFloat; the lookup
  /// includes inherited attributes.
  /// </summary>
  public static bool HasFloatValue( Type type )
  {
    bool hasFloat = false;
    
    if ( s_factories.ContainsKey( type ) )
    {
      System.Type ruleType = s_factories[type].Key;
      object[] attributes = ruleType.GetCustomAttributes( typeof( HasFloatAttribute ), true );
      if ( attributes.Length > 0 )
      {
        hasFloat = true;
      }
    }
        
    return hasFloat;
  }

  /// <summary>
  /// Returns null when no factory is registered for the type; otherwise the new rule gets m_type
  /// set to the requested type.
  /// </summary>
  public static IRule Create( Type type )
  {
    IRule rule = null;
    
    if ( s_factories.ContainsKey( type ) )
    {
      rule = s_factories[type].Value();
    }
    
    if ( rule != null )
    {
      rule.m_type = type;
    }
    
    return rule;
  }
  
  /// <summary>
  /// Only a Rule attribute declared on the class itself counts. When two classes register the same
  /// Type, the later registration replaces the earlier one; a class without the attribute is only
  /// logged.
  /// </summary>
  protected static void AddFactory( System.Type type, RuleFactory factory )
  {
    object[] attributes = type.GetCustomAttributes( typeof( RuleAttribute ), false );
    if ( attributes.Length > 0 )
    {
      foreach ( RuleAttribute attr in attributes )
      {
        var factoryEntry = new KeyValuePair<System.Type, RuleFactory>( type, factory );
        if ( s_factories.ContainsKey( attr.Type ) )
        {
          s_factories[attr.Type] = factoryEntry;
        }
        else
        {
          s_factories.Add( attr.Type, factoryEntry );
        }
      }
    }
    else
    {
      Debug.LogErrorFormat( string.Format("Attempting to create rule factory ({0}) with no Rule attribute", factory.GetType().Name) );
    }
  }
}

[Author("Jane Doe", Version="v1.0", Email="jane.doe@studio.example")]
public class Rule<TRule> : IRule where TRule : IRule, new()
{
  /// <summary>
  /// Runs once per closed type, such as Rule&lt;RuleBoost&gt;, so a rule appears in the table only
  /// after that type has been initialised.
  /// </summary>
  static Rule()
  {
    IRule.AddFactory( typeof( TRule ), CreateInstance );
  }

  public static IRule CreateInstance() 
  {
    return new TRule();
  }
}

[AttributeUsage( AttributeTargets.Class )]
class HasFloatAttribute : Attribute
{
}

[AttributeUsage( AttributeTargets.Class )]
class RuleAttribute : Attribute
{
  private IRule.Type m_type;

  public RuleAttribute( IRule.Type type )
  {
    m_type = type;
  }

  public IRule.Type Type
  {
    get
    {
      return m_type;
    }
  }
}
