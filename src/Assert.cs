namespace OBROFEN
{
    public static class Assert
    {
        // Logs the message when the condition fails; returns the condition so callers can skip the work.
        public static bool Expect(bool condition, string message, object context)
        {
            if (!condition)
            {
                UnityEngine.Debug.LogError(message);
            }

            return condition;
        }
    }
}
