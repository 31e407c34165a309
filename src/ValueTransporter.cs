/*
 * Keeps the first instance's GameObject alive across scene loads as a shared holder for an undo
 * count, and later copies destroy themselves in Awake. Instance returns the GameObject, not the
 * component.
 */
using UnityEngine;

public class ValueTransporter : MonoBehaviour
{
    public static GameObject mInstance;
    public static GameObject Instance { get { return mInstance; } }
    private int undo;

    private void Awake()
    {
        if (mInstance == null)
        {
            mInstance = gameObject;
            DontDestroyOnLoad(gameObject);
        }
        else 
        { 
            Destroy(gameObject); 
        }
    }

    public int GetUndo() { return undo; }
    public void SetUndo(int count) { undo = count; }
    public void AddUndo() { undo++; }
}
