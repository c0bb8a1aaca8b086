////////////////////////////////////////
// Save data file, stored encrypted through EncryptedFile
// and written on a background thread
////////////////////////////////////////
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;

// Represents info about the best times for each missions
public class MissionBestTimes
{
    /// <summary>
    /// Default value for each best time until a real time is stored; Reset and GetBestTimes'
    /// fallback both produce it.
    /// </summary>
    public const int NeverPlayedTime = 6000;

    // The time in seconds you got in the quickest collect mission
    public int collectBestTime;
    // The time in seconds you got in the quickest eat mission
    public int eatBestTime;
    // The time in seconds you got in the quickest race mission
    public int raceBestTime;

    public MissionBestTimes()
    {
        collectBestTime = NeverPlayedTime;
        eatBestTime = NeverPlayedTime;
        raceBestTime = NeverPlayedTime;
    }

    public MissionBestTimes( int collectBestTime, int eatBestTime, int raceBestTime )
    {
        this.collectBestTime = collectBestTime;
        this.eatBestTime = eatBestTime;
        this.raceBestTime = raceBestTime;
    }
}

[Author( "Alex Sample", Version = "v1.0", Email = "alex.sample@studio.example" )]
public class SaveData : EncryptedFile
{
    /// <summary>
    /// Milliseconds the save thread sleeps between checks of the dirty flag.
    /// </summary>
    private const int sk_threadSleep = 1000;

    /// <summary>
    /// Handed to EncryptedFile through Salt().
    /// </summary>
    const string sk_salt = "SAVE_SALT_PLACEHOLDER";
    const string sk_filename = "HSVR.bin";
    /// <summary>
    /// Written first by WriteInner and covered by the checksum; Reset restores these values.
    /// </summary>
    const int sk_versionMajor = 1;
    const int sk_versionMinor = 0;
    const int sk_versionRev = 4;

    Thread m_thread;
    /// <summary>
    /// Set by FlagDirty and cleared by the save thread only after Write returns without throwing,
    /// so a failed save is tried again.
    /// </summary>
    bool m_needsSave;

    // Catches any exception that occurs on the background save thread, so the game can choose how to respond to it
    public Exception SaveException;
    public int VersionMajor;
    public int VersionMinor;
    public int VersionRev;


    /// <summary>
    /// Held by every setter and by the save thread around Write, so a save never runs in the middle
    /// of a change.
    /// </summary>
    private object m_lock = new object();
    /// <summary>
    /// One slot per shark type from START up to MAX, so those types must number at most 5.
    /// </summary>
    private bool[] m_unlockedSharks = new bool[5];
    private bool m_hasUnlocked;
    /// <summary>
    /// SetBestTimes stores the caller's instance in the slot.
    /// </summary>
    private MissionBestTimes[] m_bestTimes = new MissionBestTimes[5];
    private int[] m_highscores = new int[5];
    private int m_sharksExperience;
    /// <summary>
    /// Checksum of the fields as last flagged or read; IsValid compares it with a freshly computed
    /// one.
    /// </summary>
    private UInt64 m_CRC;



	/// <summary>
	/// Runs once, for the static Instance: the save thread starts, Reset fills in the defaults and
	/// flags them dirty, then Read is called.
	/// </summary>
	private SaveData()
    {
        m_thread = new Thread(ThreadFunc);
        m_thread.Name = "SaveThread";
        m_thread.Priority = System.Threading.ThreadPriority.BelowNormal;
        // The static instance is never finalised, so the thread is a background one: a foreground
        // thread would keep the process from ending.
        m_thread.IsBackground = true;
        m_thread.Start();
        Reset();
        Read();
    }

    /// <summary>
    /// Created before the class's first static use; creating it starts the save thread.
    /// </summary>
    static public SaveData Instance = new SaveData();

    /// <summary>
    /// After Reset this yields 1.0.4.
    /// </summary>
    public string Version { get { return string.Format("{0}.{1}.{2}", VersionMajor, VersionMinor, VersionRev); } }

    /// <summary>
    /// The getters read without the lock; only the setters take it and recompute the checksum.
    /// </summary>
    public bool HasUnlocked
    {
        get
        {
            return m_hasUnlocked;
        }

        set
        {
            lock (m_lock)
            {
                m_hasUnlocked = value;
                FlagDirty();
            }
        }
    }

    public int SharksExperience
    {
        get
        {
            return m_sharksExperience;
        }

        set
        {
            lock (m_lock)
            {
                m_sharksExperience = value;
                FlagDirty();
            }
        }
    }


    /// <summary>
    /// Types outside START..MAX read as locked.
    /// </summary>
    public bool IsSharkUnlocked(Shark.SharkType type)
    {
        if (type < Shark.SharkType.START || type >= Shark.SharkType.MAX)
        {
            return false;
        }
        // The enum is offset so START maps to slot 0.
        return m_unlockedSharks[type - Shark.SharkType.START];

    }

    public void UnlockShark(Shark.SharkType type)
    {
        if (type >= Shark.SharkType.START && type < Shark.SharkType.MAX)
        {
            lock (m_lock)
            {
                m_unlockedSharks[type - Shark.SharkType.START] = true;
                FlagDirty();
            }
        }
    }

    public void LockShark(Shark.SharkType type)
    {
        if (type >= Shark.SharkType.START && type < Shark.SharkType.MAX)
        {
            lock (m_lock)
            {
                m_unlockedSharks[type - Shark.SharkType.START] = false;
                FlagDirty();
            }
        }
    }

    /// <summary>
    /// Returns a new default instance for an out-of-range type or an empty slot, so this never
    /// returns null.
    /// </summary>
    public MissionBestTimes GetBestTimes(Shark.SharkType type)
    {
        if (type >= Shark.SharkType.START && type < Shark.SharkType.MAX && m_bestTimes[type - Shark.SharkType.START] != null)
        {
            return m_bestTimes[type - Shark.SharkType.START];
        }
        else
        {
            return new MissionBestTimes();
        }
    }

    /// <summary>
    /// Types outside START..MAX score 0.
    /// </summary>
    public int GetHighscore(Shark.SharkType type)
    {
        if (type >= Shark.SharkType.START && type < Shark.SharkType.MAX)
        {
            return m_highscores[type - Shark.SharkType.START];
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Types outside START..MAX are ignored without error.
    /// </summary>
    public void SetBestTimes(Shark.SharkType type, MissionBestTimes times)
    {
        if (type >= Shark.SharkType.START && type < Shark.SharkType.MAX)
        {
            lock (m_lock)
            {
                m_bestTimes[type - Shark.SharkType.START] = times;
                FlagDirty();
            }
        }
    }

    public void SetHighscore(Shark.SharkType type, int highscore)
    {
        if (type >= Shark.SharkType.START && type < Shark.SharkType.MAX)
        {
            lock (m_lock)
            {
                m_highscores[type - Shark.SharkType.START] = highscore;
                FlagDirty();
            }
        }
    }


    /// <summary>
    /// False when a field changed without FlagDirty, such as a direct write to a public version
    /// field, or when a file's stored checksum doesn't match the data read from it.
    /// </summary>
    public bool IsValid { get { return m_CRC == Checksum(); } }
    /// <summary>
    /// Bit i is set for each unlocked slot i; slots 0 and 2 unlocked give 0b101 = 5.
    /// </summary>
    private uint GetSharkMask()
    {
        uint ret = 0;

        for (int i = 0; i < m_unlockedSharks.Length; i++)
        {
            if (m_unlockedSharks[i])
            {
                ret |= 1u << i;
            }
        }

        return ret;
    }

    /// <summary>
    /// Inverse of GetSharkMask; bits at or above the array length are ignored.
    /// </summary>
    private void ApplySharkMask(uint mask)
    {
        for (int i = 0; i < m_unlockedSharks.Length; i++)
        {
            m_unlockedSharks[i] = ((mask & (1 << i)) != 0);
        }
    }

	/// <summary>
	/// Called at construction, on a checksum mismatch and on a read exception; it ends with
	/// FlagDirty, so the defaults get a valid checksum and are saved.
	/// </summary>
	public void Reset()
	{
        VersionMajor = sk_versionMajor;
        VersionMinor = sk_versionMinor;
        VersionRev = sk_versionRev;

        
        m_sharksExperience = 0;
        m_hasUnlocked = false;
        for (int i = 0; i < m_unlockedSharks.Length; i++)
        {
            m_unlockedSharks[i] = false;
        }

        for (int i = 0; i < m_bestTimes.Length; i++)
        {
            m_bestTimes[i] = new MissionBestTimes();
        }

        for (int i = 0; i < m_highscores.Length; i++)
        {
            m_highscores[i] = 0;
        }

        FlagDirty();
	}

    /// <summary>
    /// Writes the fields in WriteInner's order, without the checksum itself, and hashes the
    /// stream's buffer with FNV1.Hash; ReadInner, WriteInner and this method must list the fields
    /// in matching order.
    /// </summary>
    private UInt64 Checksum()
    {
        MemoryStream stream = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(stream);
        writer.Write(VersionMajor);
        writer.Write(VersionMinor);
        writer.Write(VersionRev);
        writer.Write(m_hasUnlocked);
        writer.Write(GetSharkMask());
        for (int i = 0; i < m_bestTimes.Length; i++)
        {
            writer.Write(m_bestTimes[i].collectBestTime);
            writer.Write(m_bestTimes[i].eatBestTime);
            writer.Write(m_bestTimes[i].raceBestTime);
        }

        for (int i = 0; i < m_highscores.Length; i++)
        {
            writer.Write((int)m_highscores[i]);
        }

        writer.Write(m_sharksExperience);

        return FNV1.Hash(stream.GetBuffer());
    }

    ~SaveData()
    {
        if(m_thread != null)
        {
            m_thread.Abort();
            m_thread.Join();
        }
    }

    /// <summary>
    /// Recomputing the checksum here keeps IsValid true after every change made through the
    /// setters.
    /// </summary>
    void FlagDirty()
    {
        m_CRC = Checksum();
        m_needsSave = true;

    }

	/// <summary>
	/// Reads the fields in the order WriteInner writes them. On a checksum mismatch the data is
	/// reset to defaults and false is returned; on an exception it is reset and the exception is
	/// rethrown.
	/// </summary>
	protected override bool ReadInner(BinaryReader reader)
	{
        try
        {
            VersionMajor = reader.ReadInt32();
            VersionMinor = reader.ReadInt32();
            VersionRev = reader.ReadInt32();
            m_hasUnlocked = reader.ReadBoolean();
            ApplySharkMask(reader.ReadUInt32());
            
            for (int i = 0; i < m_bestTimes.Length; i++)
            {
                m_bestTimes[i] = new MissionBestTimes(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32());
            }

            for (int i = 0; i < m_highscores.Length; i++)
            {
                m_highscores[i] = (int)reader.ReadInt32();
            }

            m_sharksExperience = reader.ReadInt32();
            m_CRC = reader.ReadUInt64();
            if (!IsValid)
            {
                Reset();
			    return false;
            }
            else
            {
                return true;
            }
            
        }
        catch (Exception e)
        {
            Reset();
            throw e;
		}
	}

	/// <summary>
	/// If the data no longer matches its checksum, HasUnlocked is cleared through its setter, which
	/// flags the data again; a fresh checksum is then written last.
	/// </summary>
	protected override void WriteInner(BinaryWriter writer)
	{
        if (!IsValid)
        {
            HasUnlocked = false;
        }

        m_CRC = Checksum();
        writer.Write(VersionMajor);
        writer.Write(VersionMinor);
        writer.Write(VersionRev);
        writer.Write(m_hasUnlocked);
        writer.Write(GetSharkMask());

        for (int i = 0; i < m_bestTimes.Length; i++)
        {
            writer.Write(m_bestTimes[i].collectBestTime);
            writer.Write(m_bestTimes[i].eatBestTime);
            writer.Write(m_bestTimes[i].raceBestTime);
        }

        for (int i = 0; i < m_highscores.Length; i++)
        {
            writer.Write((int)m_highscores[i]);
        }

        writer.Write(m_sharksExperience);
        writer.Write(m_CRC);
	}

	protected override string Filename() { return sk_filename; }

	protected override string Salt() { return sk_salt; }

    /// <summary>
    /// Checks the dirty flag once every sk_threadSleep milliseconds for as long as the process
    /// runs.
    /// </summary>
    private void ThreadFunc()
    {
        while (true)
        {            
            // The dirty flag is read outside the lock; the setters change the data under the lock,
            // so no change of theirs lands between the write and m_needsSave = false.
            if (m_needsSave)
            {
				lock (m_lock)
				{
	                try
	                {
	                    Write();
	                    m_needsSave = false;
	                }
	                catch (Exception e)
	                {
	                    // m_needsSave stays set, so the write is tried again on the next pass.
	                    SaveException = e;
	                }
                }
            }
            Thread.Sleep(sk_threadSleep);
        }
    }
}
