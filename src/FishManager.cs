/*
 * A singleton that updates every registered flock and every fish that has added itself. Fish add
 * themselves in OnEnable and remove themselves when disabled or eaten. Each frame the active
 * flocks run MainUpdate first. Then each active fish runs FishUpdate, MainUpdate and UpdateEating
 * in that order, but only while a main camera exists. EndGame and FrontendLoaded messages empty
 * the fish list and reset every flock.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class FishManager : GameSingleton<FishManager>
{
    private List<FishFlock> m_fishFlocks;
    public List<FishFlock> FishFlock { get { return m_fishFlocks; } }

    private List<FishLogic> m_fishList = new List<FishLogic>();

    private bool m_initialised;

    private void Awake()
    {
        m_fishFlocks = new List<FishFlock>();

        m_initialised = true;

        // Both messages share one handler, and OnDestroy must stop receiving the same pair.
        MessageSystem.Receive<Message.Action>(Message.ID.EndGame, ResetFish);
        MessageSystem.Receive<Message.Action>(Message.ID.FrontendLoaded, ResetFish);
    }

    private void OnDestroy()
    {
        MessageSystem.StopReceiving<Message.Action>(Message.ID.EndGame, ResetFish);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.FrontendLoaded, ResetFish);
    }

    private void ResetFish(Message.ID message, Message.Payload payload)
    {
        // The fish list is emptied before the flocks reset their fish.
        m_fishList.Clear();

        for (int i = 0; i < m_fishFlocks.Count; ++i)
        {
            FishFlock flock = m_fishFlocks[i];
            flock.ResetAllFish();
        }
    }

    public void AddFish(FishLogic fish)
    {
        m_fishList.Add(fish);
    }

    public void RemoveFish(FishLogic fish)
    {
        m_fishList.Remove(fish);
    }

    private void Update()
    {
        for (int i = 0; i < m_fishFlocks.Count; ++i)
        {
            FishFlock flock = m_fishFlocks[i];

            if (flock.IsActive)
            {
                flock.MainUpdate();
            }
        }

        UpdateFish();
    }

    private void UpdateFish()
    {
        Camera camera = Camera.main;

        if (m_fishList != null && camera != null)
        {
            for (int i = 0; i < m_fishList.Count; ++i)
            {
                FishLogic fish = m_fishList[i];

                if (fish.IsActive)
                {
                    fish.FishUpdate(Time.deltaTime);
                    fish.MainUpdate();

                    fish.UpdateEating();
                }
            }
        }
    }

    public void RegisterFlock( FishFlock flock )
    {
        // A flock that is registered twice is stored only once.
        if( !m_fishFlocks.Contains( flock ) )
        {
            m_fishFlocks.Add( flock );
        }
    }

    public void UnregisterFlock( FishFlock flock )
    {
        if( m_fishFlocks.Contains( flock ) )
        {
            m_fishFlocks.Remove( flock );
        }
    }
}
