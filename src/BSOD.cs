/*
 * Turns the first logged exception into a full-screen error display. Every active GameObject is
 * deactivated and an error prefab is spawned. The prefab's BSODDisplay text is then filled with
 * the message, any AuthorAttribute credits found for the throwing type, and the stack trace. The
 * static s_hasFired flag latches, so later exceptions are ignored for the rest of the process.
 */
using UnityEngine;

public class BSOD : MonoBehaviour
{
    /// <summary>
    /// Static, so the latch is shared by every instance and survives scene loads; nothing here
    /// resets it.
    /// </summary>
    private static bool s_hasFired = false;

    [SerializeField]
    private GameObject m_BSODPrefab;

    private void Awake()
    {
        Destroy(gameObject);
    }

    void OnDestroy()
    {
    }

    private void LogCallback(string condition, string stackTrace, LogType type)
    {
        if (type != LogType.Exception)
            return;

        // This check also stops handling once this object has itself been switched off by the
        // deactivation loop below.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        if (!s_hasFired)
        {
            s_hasFired = true;

            // Pause ALL the game objects
            GameObject[] rootObjects = FindObjectsOfType<GameObject>();
            foreach (GameObject obj in rootObjects)
            {
                obj.SetActive(false);
            }

            // Start our error BSOD
            GameObject bsod = Instantiate(m_BSODPrefab);

            string author = string.Empty;

            try
            {
                string[] lines = stackTrace.Split('\n');

                // The type name is the first stack line up to its first dot. A line without a dot
                // makes Substring throw, which the catch below swallows, leaving author empty.
                string typeName = lines[0].Substring(0, lines[0].IndexOf('.'));

                while (true)
                {
                    System.Type retType = System.Type.GetType(typeName);
                    if (retType != null)
                    {
                        object[] authorAttribs = retType.
                            GetCustomAttributes(typeof(AuthorAttribute), true);

                        System.Collections.Generic.List<string> authors = new System.Collections.Generic.List<string>();
                        foreach (object attrib in authorAttribs)
                        {
                            AuthorAttribute author_attrib = attrib as AuthorAttribute;
                            // Each entry reads Version, a dash, then Author, because the format
                            // swaps the argument order.
                            authors.Add(string.Format("{1} - {0}", author_attrib.Author,
                                                                 author_attrib.Version));
                        }

                        if (authorAttribs.Length > 0)
                        {
                            author = "Author:\n\t" + string.Join("\n\t", authors.ToArray());
                            break;
                        }
                    }

                    // Nested types appear as Outer+Inner. When a type has no credits, the last +
                    // segment is dropped and the loop retries, so Outer+Inner falls back to Outer;
                    // a name with no + ends the search.
                    int idx = typeName.LastIndexOf('+');
                    if (idx > 0)
                    {
                        typeName = typeName.Substring(0, idx);
                        continue;
                    }

                    break;
                }
            }
            catch (System.Exception) { }

            // Layout is the condition, then the author block, a blank line, and finally the stack
            // trace.
            bsod.GetComponentInChildren<BSODDisplay>().Text = string.Format("{0}\n{2}\n\n{1}", condition, stackTrace, author);
            bsod.SetActive(true);
        }
    }
}
