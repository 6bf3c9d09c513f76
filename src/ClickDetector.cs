using UnityEngine;


/// <summary>
/// Start and Update are both empty, so this component acts on nothing by itself.
/// </summary>
public class ClickDetector : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
