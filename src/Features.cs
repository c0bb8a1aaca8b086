/*
 * Answers whether an input feature is enabled by testing one bit per Feature value in a static
 * mask. The mask is built on first use from the Features component on the prefab loaded from
 * Resources under "Features".
 */
using System;
using UnityEngine;

public class Features : MonoBehaviour
{
    public enum Feature
    {
        //input features
        MenuGazeHighlight,
        MenuPointerHighlight,
        MenuGazeTimeoutSelect,
        MenuPointerClickSelect,
        GameplayPointerSteer,
        MenuClickSelect,
    }
    
    [Tooltip("Features present in Samsung GearVR builds")]
    [SerializeField]
    private Feature[] m_gearFeatures;

    [SerializeField] [Tooltip("Features present in Google Daydream builds")]
    private Feature[] m_daydreamFeatures;
        
    [SerializeField] [Tooltip("Features present when using the Editor")]
    private Feature[] m_editorFeatures;

    /// <summary>
    /// uint.MaxValue marks the mask as not built yet; with six features, a real mask can never
    /// reach that value.
    /// </summary>
    private static uint s_featureMask = uint.MaxValue;
    private static uint FeatureMask {
        get {
            
            if ( s_featureMask == uint.MaxValue ) {            
                GameObject g = Resources.Load("Features") as GameObject;
                Features f = g.GetComponent<Features>();
                Action<Feature[]> addFeature = (featureArray) => {
                    foreach ( Feature feature in featureArray ) {
                        s_featureMask |= ((uint)1 << (int)feature);
                    }
                };
                
                // Cleared before addFeature runs, because the lambda ORs bits into this field; for
                // features 0 and 4 the mask becomes 1 | 16 = 17.
                s_featureMask = 0;
                
                //No skin selected, use daydream
                addFeature( f.m_daydreamFeatures );
            }
                        
            return s_featureMask;
        }
    }

    public static bool HasFeature(Feature feature) {
        return (FeatureMask & ((uint)1 << (int)feature)) != 0;
    }
}
