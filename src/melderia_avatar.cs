using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class melderia_avatar : MonoBehaviour
{
    public Image avatar;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// avaName must be a key in avaDics, or the lookup throws.
    /// </summary>
    public void ChangeImage(string avaName)
    {
        avatar.sprite = ImageSheet.instance.avaDics[avaName];
    }
}
