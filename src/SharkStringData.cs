// The string IDs of one shark's name and description (UIStringDataScriptable).
[System.Serializable]
public class SharkStringData
{
    public Shark.SharkType shark;
    public string nameId;
    public string descriptionId;
}
