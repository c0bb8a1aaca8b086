/*
 * Samples gameplay state at a fixed frame interval into log frames handed to a LogThread. While
 * active, Update commits a frame every eleventh call. Each frame records game time, camera
 * position, and the shark type, experience, health, score and fish count from data references. A
 * field stays at its default when its source is not valid. Stop shuts the thread down if one
 * exists.
 */
using UnityEngine;
using System;

[RuleAttribute(IRule.Type.LogGameplay)]
[Author("Sam Example", Version ="v1.0",Email="sam.example@studio.example")]
public class RuleLogGameplay : Rule<RuleLogGameplay>
{
    const int sk_msSleepTime = 500;
    /// <summary>
    /// Number of frames skipped between samples; with the pre-decrement in Update, one sample is
    /// taken every 11 calls.
    /// </summary>
    const int sk_logFrameskip = 10;

    LogThread m_thread;

    public class Frame : LogThread.Frame
    {
        /// <summary>
        /// Column order of ToString, with MAX as the column count of ten.
        /// </summary>
        private enum FieldLabels
        {
            Time = 0,
            PositionX = 1,
            PositionY = 2,
            PositionZ = 3,
            SharkType = 4,
            XP = 5,
            Health = 6,
            MaxHealth = 7,
            NoFish = 8,
            Score = 9,
            MAX = 10,
        }

        public float Time;
        public Vector3 Position;
        public Shark.SharkType Shark;
        public int XP;
        public float Health;
        public float MaxHealth;
        public int NoFish;
        public int Score;

        /// <summary>
        /// Writes one comma-separated line of ten values ending in a newline, with the shark type
        /// as its integer value.
        /// </summary>
        public override string ToString()
        {
            string str = string.Empty;
            str += string.Format("{0},", Time);
            str += string.Format("{0},{1},{2},", Position.x, Position.y, Position.z);
            str += string.Format("{0},", (int)Shark);
            str += string.Format("{0},", XP);
            str += string.Format("{0},", Health);
            str += string.Format("{0},", MaxHealth);
            str += string.Format("{0},", NoFish);
            str += string.Format("{0}" + "\n", Score);
            return str;
        }
    }

    DataRef<PlayerHealth.Health> m_health = new DataRef<PlayerHealth.Health>();
    DataRef<Shark> m_currentShark = new DataRef<Shark>();
    DataRef<Experience> m_experience = new DataRef<Experience>();
    DataRef<Score> m_score = new DataRef<Score>();
    DataRef<FishCount> m_fishCount = new DataRef<FishCount>();
    bool m_isActive;

    int m_frameCount;

    public override void Start()
    {
    }

    public override void Update()
    {
        if (m_isActive)
        {
            // Starting from 0, the first call commits and resets the counter to 10; it then
            // reaches -1 again on the 11th call after that.
            if (--m_frameCount < 0)
            {
                m_frameCount = sk_logFrameskip;
                CommitFrame();
            }
        }
    }

    public override void Stop()
    {
        if (m_thread != null)
        {
            m_thread.Shutdown();
        }
    }

    private void CommitFrame()
    {
        // Rethrows an error stored by the log thread on the caller's thread before anything more
        // is queued.
        if (m_thread.Exception != null)
        {
            throw m_thread.Exception;
        }

        Camera cam = Camera.main;
        var frame = new Frame();
        frame.Time = GameTime.time;
        if (cam) frame.Position = cam.transform.position;
        if (m_currentShark.IsValid) frame.Shark = m_currentShark.Data.Type;
        if (m_experience.IsValid) frame.XP = m_experience.Data.Value;
        if (m_health.IsValid)
        {
            frame.Health = m_health.Data.Value;
            frame.MaxHealth = m_health.Data.Max;
        }
        if (m_score.IsValid) frame.Score = m_score.Data.Value;
        if (m_fishCount.IsValid) frame.NoFish = m_fishCount.Data.Value;

        m_thread.CommitFrame(frame);
    }
}
