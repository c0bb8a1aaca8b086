using Message;
using System.Collections.Generic;
using System.Threading;

// New messaging system - 
// Sending can happen from any thread now
// No more middleman. Receivers don't get polled. They receive when someone sends
// OR
// Message relaying is queued up to the main thread during the update for the MessageSystem
public class MessageSystem
{
    /// <summary>
    /// Both maps are static and unlocked. Only Send defers work from other threads; Receive and
    /// StopReceiving change these maps directly on whatever thread calls them.
    /// </summary>
    private static Dictionary<Message.ID, Action> s_receivers = new Dictionary<Message.ID, Action>();
    private static Dictionary<Message.ID, List<Coroutine>> s_coroutineReceivers = new Dictionary<Message.ID, List<Coroutine>>();

    /// <summary>
    /// Hidden MonoBehaviour that drains the deferred queue each frame and owns every coroutine
    /// receiver. The Instance getter creates it lazily.
    /// </summary>
    class MessageSystemUpdater : UnityEngine.MonoBehaviour
    {
        private static MessageSystemUpdater s_instance = null;//Don't wanna talk to this thing from outside MessageSystem.

        /// <summary>
        /// Stays 0 until Awake runs. That happens when the Instance getter adds this component.
        /// </summary>
        public static int s_mainThreadID;

        // Helpers: More debug type things.
        private static bool IsMainThread
        {
            get { return s_mainThreadID == Thread.CurrentThread.ManagedThreadId; }
        }

        /// <summary>
        /// Filled from worker threads and drained in Update. Every access locks on the list itself.
        /// </summary>
        private List<KeyValuePair<Message.ID, Message.Payload>> m_deferredMessageQueue = new List<KeyValuePair<Message.ID, Message.Payload>>();

        // Set main thread id
        private void Awake()
        {
            s_mainThreadID = Thread.CurrentThread.ManagedThreadId;
        }

        // Logic
        public static MessageSystemUpdater Instance
        {
            get
            {
                if(s_instance == null)
                {
                    UnityEngine.GameObject uMessager = new UnityEngine.GameObject("Message System");
                    s_instance = uMessager.AddComponent<MessageSystemUpdater>();
                }

                return s_instance;
            }
        }

        public static void Send(Message.ID message, Message.Payload payload, bool alwaysNeedsReceiver)
        {
            if (IsMainThread)
                Instance.SendInternal(message, payload, alwaysNeedsReceiver);
            else if (s_instance != null) // a worker never makes the updater: a main-thread Send or Receive does
            {
                lock (Instance.m_deferredMessageQueue)
                    Instance.m_deferredMessageQueue.Add(new KeyValuePair<ID, Payload>(message, payload));
            }
        }

        /// <summary>
        /// All Action receivers run synchronously first. Coroutine receivers are then started on
        /// the updater's GameObject.
        /// </summary>
        private void SendInternal(Message.ID message, Message.Payload payload, bool alwaysNeedsReceiver)
        {
            bool foundReceiver = false;

            if (s_receivers.ContainsKey(message))
            {
                Message.Action action = s_receivers[message];

                // Removing the last delegate with '-' leaves the key mapped to null. This check
                // keeps that case from throwing.
                if (action != null)
                {
                    action.Invoke(message, payload);
                    foundReceiver = true;
                }
            }

            if (s_coroutineReceivers.ContainsKey(message))
            {
                List<Message.Coroutine> list = s_coroutineReceivers[message];

                if (list != null)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        Instance.StartCoroutine(list[i].Invoke(message, payload));
                        // Only a non-empty list counts as a receiver being found.
                        foundReceiver = true;
                    }
                }
            }

            if (alwaysNeedsReceiver && !foundReceiver)
                UnityEngine.Debug.LogWarningFormat("No recipient registered for message ({0})", message);
        }

        // Check for deferred messages
        private void Update()
        {
            // The lock is held while every receiver runs, so worker-thread Sends block until the
            // whole batch has been delivered.
            lock (m_deferredMessageQueue)
            {
                // Each message leaves the queue before delivery, so a receiver that throws leaves only the rest for the next frame.
                while (m_deferredMessageQueue.Count > 0)
                {
                    var kv = m_deferredMessageQueue[0];
                    m_deferredMessageQueue.RemoveAt(0);
                    SendInternal(kv.Key, kv.Value, true);
                }
            }
        }
    }

    #region MessageSystem accessors

    // Subscribe to a message
    public static void Receive<T>(Message.ID message, T reciever)
    {
        // T is unconstrained. A receiver that is neither Action nor Coroutine is silently ignored.
        if (reciever is Message.Action)
            ReceiveActionInternal(message, reciever as Message.Action);
        else if (reciever is Message.Coroutine)
            ReceiveCoroutineInternal(message, reciever as Message.Coroutine);
    }

    // Stop getting messages
    public static void StopReceiving<T>(Message.ID message, T reciever)
    {
        if (reciever is Message.Action)
            StopReceivingActionInternal(message, reciever as Message.Action);
        else if (reciever is Message.Coroutine)
            StopReceivingCoroutineInternal(message, reciever as Message.Coroutine);
    }

    // Calls without a type argument bind here, so a handler method is registered as a Message.Action
    public static void Receive(Message.ID message, Message.Action reciever)
    {
        ReceiveActionInternal(message, reciever);
    }

    public static void StopReceiving(Message.ID message, Message.Action reciever)
    {
        StopReceivingActionInternal(message, reciever);
    }

    // Actual send message
    // Now with an optional paramater for alwaysNeedsReceivers, default to true for backward compatibility sake, but this will make my logs gooder
    // By default it'll spit out a warning if there's no one waiting to receive a given message
    public static void Send(Message.ID message, Message.Payload payload, bool alwaysNeedsReceiver = true)
    {
        MessageSystemUpdater.Send(message, payload, alwaysNeedsReceiver);
    }

    // It doesn't get any better than this
    public static void Send(Message.ID message)
    {
        // Sends a null payload and warns when no receiver is registered.
        Send(message, null);
    }

    #endregion

    #region Registering internals

    // Register to Actions and Coroutines

    private static void ReceiveActionInternal(Message.ID message, Message.Action receiver)
    {
        // Registering makes the updater on the registering (main) thread, so no worker's Send has to.
        MessageSystemUpdater updater = MessageSystemUpdater.Instance;
        // '+' appends to the multicast delegate. Registering the same delegate twice makes it fire
        // twice, and one '-' removes only one copy.
        if (s_receivers.ContainsKey(message))
            s_receivers[message] = s_receivers[message] + receiver;
        else
            s_receivers[message] = receiver;
    }

    private static void ReceiveCoroutineInternal(Message.ID message, Message.Coroutine receiver)
    {
        MessageSystemUpdater updater = MessageSystemUpdater.Instance;
        if (!s_coroutineReceivers.ContainsKey(message))
            s_coroutineReceivers[message] = new List<Coroutine>();

        // The list allows duplicates. Remove takes out only the first match.
        s_coroutineReceivers[message].Add(receiver);
    }

    public static void StopReceivingActionInternal(Message.ID message, Message.Action receiver)
    {
        if (s_receivers.ContainsKey(message))
            s_receivers[message] = s_receivers[message] - receiver;
    }

    public static void StopReceivingCoroutineInternal(Message.ID message, Message.Coroutine receiver)
    {
        if (s_coroutineReceivers.ContainsKey(message))
            s_coroutineReceivers[message].Remove(receiver);
    }
    #endregion
}
