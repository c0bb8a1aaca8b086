/*
 * Keeps its own list of fish. When Update is called with a time step, it runs FishUpdate on the
 * active ones only; it does not apply poses or test eating. ContainsFish compares by reference, so
 * a fish is found only as the same object.
 */
using System.Collections.Generic;
using UnityEngine;

class FishThread
{
    private List<FishLogic> m_fishLogicList = new List<FishLogic>();

    public void AddFish(FishLogic fish)
    {
        m_fishLogicList.Add(fish);
    }

    public void RemoveFish( FishLogic fish )
    {
        // if we are removing a fish we can't guarantee this hasn't been concurrently modified
        m_fishLogicList.Remove( fish );
    }

    public bool ContainsFish(FishLogic fish)
    {
        foreach (var listedFish in m_fishLogicList)
        {
            if (ReferenceEquals(listedFish, fish ))
            {
                return true;
            }
        }

        return false;
    }

    public void Update( float dt )
    {
        for( int i = 0; i < m_fishLogicList.Count; ++i )
        {
            FishLogic fish = m_fishLogicList[i];

            if( fish.IsActive )
            {
                fish.FishUpdate( dt );
            }
        }
    }
}
