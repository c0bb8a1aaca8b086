/*
 * Runs a lowest-priority background thread that appends queued frames to a CSV file under the
 * persistent data path. Other threads hand frames over with CommitFrame, which enqueues under a
 * lock on the queue. The worker loop opens the file for append, drains the queue writing each
 * frame's ToString as ASCII, closes the file and sleeps for the configured milliseconds. Any
 * exception ends the loop and is kept in the Exception property for the owner to check; Shutdown
 * aborts and joins the thread.
 */
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.Text;

[Author("Jane Doe", Version = "v1.0", Email = "jane.doe@studio.example")]
public class LogThread
{
    Thread m_thread;
	Queue<Frame> m_frames = new Queue<Frame>();
    string m_buildType = "fullrelease";
    string m_rootDir;
    int m_msSleepTime;
    string m_tag;
	
	public class Frame
	{
		
	}

    public System.Exception Exception { get; private set; }

    public LogThread(string tag, int msSleep)
    {
        m_tag = tag;
        m_msSleepTime = msSleep;
        m_rootDir = UnityEngine.Application.persistentDataPath;
        m_thread = new Thread(this.ThreadFunc);
        m_thread.Priority = System.Threading.ThreadPriority.Lowest;
        m_thread.Name = "perfLog";
        m_thread.Start();
    }

    public void Shutdown()
    {
        if (m_thread != null)
        {
            // Abort raises a ThreadAbortException inside ThreadFunc, which the catch block records
            // in Exception before the thread ends.
            m_thread.Abort();
            m_thread.Join();
        }
    }
	
	public void CommitFrame(Frame frame)
	{
		lock(m_frames)
		{
            m_frames.Enqueue(frame);
		}
	}
	
	void ThreadFunc()
	{
        try
        {
            System.DateTime date = System.DateTime.Now;
            // Placeholders put the tag, then the build type, then the timestamp, giving
            // root/tag-fullrelease-timestamp.csv; the name is fixed once per thread.
            string filename = string.Format("{0}/{2}-{3}-{1}.csv", m_rootDir, date.ToString("yyyMMddHHmmss"), m_tag, m_buildType);
            while (true)
            {
                FileStream fs = new FileStream(filename, FileMode.Append, FileAccess.Write, FileShare.Write);

                while (m_frames.Count > 0)
                {
                    Frame frame;
                    lock (m_frames)
                    {
                        frame = m_frames.Dequeue();
                    }
                    // The line written is whatever the concrete frame type returns from ToString.
                    string output = frame.ToString();
                    fs.Write(Encoding.ASCII.GetBytes(output), 0, Encoding.ASCII.GetByteCount(output));
                }

                fs.Close();
                Thread.Sleep(m_msSleepTime);
            }
        }
        catch(System.Exception e)
        {
            this.Exception = e;
        }
	}
}
