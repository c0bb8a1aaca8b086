/*
 * Marks a game object as one of a fixed list of edible kinds, picked in the inspector through
 * m_edible and read back through edible. Values holds whatever ValueCarrier array other code
 * assigns, and CanBeEaten accepts every shark unless a subclass overrides it.
 */
using UnityEngine;

public class Edible : MonoBehaviour
{
    public enum EdibleTypes
    {
        AnglerFish,
        Barracuda,
        BlobFish,
        BullShark,
        Channichthyidae,
        Cod,
        Crab,
        GoblinShark,
        Human,
        JellyFishBlue,
        JellyFishPink,
        KillerWhale,
        MahiMahi,
        MantaRay,
        Mine,
        MutantFish,
        Narwhale,
        PufferFish,
        Sardine,
        SeaTurtle,
        TropicalFish,
        Tuna,
    };

    [SerializeField]
    protected EdibleTypes m_edible;

    public EdibleTypes edible 
    { 
        get { return m_edible; } 
    }

    public ValueCarrier[] Values
    {
        get;
        set;
    }

    virtual public bool CanBeEaten(Shark shark)
    {
        return true;
    }
}
