using UnityEngine;

public enum SaveButtonType
{
    Unassigned,
    Save,           // opens and closes the contextual options
    SaveNew,
    SaveExisting    // fires logic to save current profile to existing one
}

public class SaveButtonHandler : MonoBehaviour
{
    public SaveButtonType type;
}
