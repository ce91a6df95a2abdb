using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIHelper : MonoBehaviour
{
    public static UIHelper instance;
    public GameObject[] uiPrefabs;
    public GameObject currentCanvas;
    public Transform toastArea;
    public Minigame minigame;
    public GameObject loadingGO;
    public Image iconLoading;
    public static float pixelsPerUnit = 1;


    private Dictionary<string, GameObject> prefabsDic;

    private float currentScreenWidth;
    private float currentScreenHeight;
    private float timeCheckScreenSize;

    public delegate void ScreenSizeChangedDelegate();
    public event ScreenSizeChangedDelegate OnSizeChanged;

    public static void Log(string str, bool isError = true)
    {
#if UNITY_EDITOR
        Debug.Log(str);
#endif
    }

    public static void Init(GameObject canvas)
    {
        if (instance == null) return;

        if (SceneManager.GetActiveScene().name == "Main")
        {
            instance.minigame.Reset();
        }
        else
        {
            instance.minigame.gameObject.SetActive(true);
        }

        pixelsPerUnit = instance.currentCanvas.GetComponent<RectTransform>().sizeDelta.y / 2 / Camera.main.orthographicSize;  //pixel/unit
    }

    public static _PopupMessage ShowPopup(string title, string detail = "", string button_1 = "", Action action_1 = null,
                                                                            string button_2 = "", Action action_2 = null,
                                                                            string button_3 = "", Action action_3 = null)
    {

        if (instance == null)
        {
            return null;
        }
        if (!instance.prefabsDic.ContainsKey("PopupMessage"))
        {
            return null;
        }

        if (_PopupMessage.curDetail == detail)
        {
            Log("Popup is existed");
            return null;
        }

        GameObject go = Instantiate(instance.prefabsDic["PopupMessage"]);
        go.transform.SetParent(instance.currentCanvas.transform, false);
        _PopupMessage popup = go.GetComponent<_PopupMessage>();
        popup.Show(title, detail, button_1, action_1, button_2, action_2);
        return popup;
    }


    public static SystemToast Toast(string str, int postionY = -130, Transform parent = null)
    {
        if (instance == null || instance.prefabsDic == null)
        {
            return null;
        }

        if (!instance.prefabsDic.ContainsKey("Toast"))
        {
            return null;
        }

        GameObject go = Instantiate(instance.prefabsDic["Toast"]);
        go.transform.SetParent(parent ?? instance.toastArea, false);
        Vector3 pos = go.transform.position;
        pos.y += postionY;
        go.transform.position = pos;
        SystemToast toast = go.GetComponent<SystemToast>();
        toast.SetData(str);
        return toast;
    }

    public static void Loading(bool show)
    {
        if (instance == null)
        {
            return;
        }
        DOTween.Kill("UIloading");
        instance.loadingGO.SetActive(show);

        if (show)
        {
            Image img = instance.loadingGO.GetComponent<Image>();
            Color color = img.color;
            color.a = 1.0f / 255;
            img.color = color;
            instance.iconLoading.color = color;

            DOVirtual.DelayedCall(1.5f, () =>
              {
                  color.a = 200f / 255;
                  img.color = color;
                  instance.iconLoading.color = Color.white;
              }).SetId("UIloading");
        }

    }

    public static Transform GetCurrentCanvas()
    {
        return instance.currentCanvas.transform;
    }

    void Awake()
    {
        if (instance != null)
        {
            Destroy(instance.gameObject);
        }
        instance = this;
        DontDestroyOnLoad(gameObject);

        DOTween.Init();

        currentScreenWidth = Screen.width;
        currentScreenHeight = Screen.height;
        timeCheckScreenSize = 0;
    }

    void Start()
    {
        prefabsDic = new Dictionary<string, GameObject>();
        foreach (var item in uiPrefabs)
        {
            prefabsDic.Add(item.name, item);
        }

        if (minigame != null)
        {
            minigame.Reset();
        }
        else
        {
            Log("minigame is null");
        }
    }

    void FixedUpdate()
    {
        timeCheckScreenSize += Time.deltaTime;
        if (currentScreenWidth != Screen.width || currentScreenHeight != Screen.height)
        {
            if (timeCheckScreenSize >= 1)
            {
                Log("screen size changed");
                timeCheckScreenSize = 0;
                if (OnSizeChanged != null) OnSizeChanged();
                currentScreenWidth = Screen.width;
                currentScreenHeight = Screen.height;
            }
        }
    }
}
