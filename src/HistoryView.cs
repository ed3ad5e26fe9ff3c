using UnityEngine;

/// <summary>
/// Placeholder component with no behaviour.
/// </summary>
public class HistoryView : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
