using UnityEngine;
using UnityEngine.UI;

public class MoreGame : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Requires a Button on this same GameObject, or this line throws.
        GetComponent<Button>().onClick.AddListener(()=> ClickMore());
    }

    // Update is called once per frame
    void Update()
    {

    }
    
    public void ClickMore()
    {
        SDKManager.GetInstance().MoreGame();
        Debug.Log("点击更多游戏");

    }
}
