/*
 * Runs the login screen. Start initialises Facebook, AppsFlyer, the device id and the API client,
 * then installs a version-config callback that resolves the provider code, hotline, download link,
 * review status and forced-update flag into Global._G and tries an automatic login from saved
 * PlayerPrefs. Login, registration, quick play, Facebook and password recovery each send a request
 * through TemplateWarpRequestBuilder or TemplateWarpClient._wc. Replies arrive through callbacks
 * that enqueue onto ExecuteOnMainThread, which Update drains. A successful login saves credentials
 * according to the current loginType, detaches the callbacks and loads the list_game scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using Facebook.Unity;



public class login : MonoBehaviour
{
    public GameObject Canvas;
    public _PopupMessage loginGroup;
	public GameObject commonGroup;
    public _PopupMessage registerGroup;
    public _PopupMessage forgotPassword;
    public Toggle saveLogin;
    public Text hotline;
	public Text version;

	//Button
	public Button btn_login;
	public Button btn_register;
	public Button btn_quickplay;
    public Button btn_facebook;
	public Button btn_forgotPassword;
    public Button btnClose;
    public Button btnSend;
    public InputField textAccount;
    public InputField textMobile;
	public Button btn_back;
	public Button btn_registerM;
    public InputField textLoginUsername;
    public InputField textLoginPassword;
    public InputField textRegUsername;
    public InputField textRegPassword;
    public InputField textRegRepassword;
    public InputField textRegMobile;

	//private
    private string LastResponse;
	/// <summary>
	/// Records which method the pending login used; onLoginDone reads it to choose which
	/// credentials to save, so every send path sets it alongside its request.
	/// </summary>
	private int loginType = (int)LoginType.USER_PASS;
    private InputField currentSelect;
    private List<InputField> listInput;

    /// <summary>
    /// Holds the last Facebook id and token, either from the SDK or from saved values during
    /// auto-login, so onLoginDone can store them once the server accepts.
    /// </summary>
    private string userFBId;
    private string fbAccessToken;

    private JSONObject under_review_versions;
    private JSONObject supported_versions;

    /// <summary>
    /// Binds to a native function linked into the player through the __Internal library name.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("__Internal")]
    private static extern string getParameterByName ();

    /// <summary>
    /// Static queue filled by the callbacks in addListener and drained by Update, so the handlers
    /// run in arrival order within the frame loop.
    /// </summary>
    public static readonly Queue<Action> ExecuteOnMainThread = new Queue<Action>();

    // facebook
    private void FBActivateApp()
    {
        // ActivateApp needs an initialised SDK, so when the SDK is not ready yet the call is
        // deferred to the FB.Init completion callback.
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            //Handle FB.Init
            FB.Init(() => {
                FB.ActivateApp();
            });
        }
    }

    // appsflyer
    private void InitAppsFlyer()
    {
        AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
        // The AppsFlyer app id is this build's bundle identifier.
        AppsFlyer.setAppID(Application.bundleIdentifier);
    }


    // Use this for initialization
    void Start ()
    {
        FBActivateApp();
        // Must be set before the version-config callback runs, because the review and
        // forced-update checks compare against it.
        Global._G.clientVersion = Application.version;
        InitAppsFlyer();


        // init uuid
        Global._G.GetDeviceId();
        getProviderCode();
        // Listeners are installed before any request goes out, so auto-login replies started from
        // the version-config callback have a handler.
        addListener();

        // get api token
        TemplateWarpClient._wc.initialize(InitializeAPI.api_key, InitializeAPI.api_secret, null);
        StartCoroutine(TemplateWarpClient._wc.checkLocation());

        // Runs when the version configuration reply arrives. Everything reading data runs only
        // when status is SUCCESS, while the token request and the forced-update prompt at the end
        // run for every status.
        TemplateWarpClient._wc.onGetVersionConfigureDone = (status, data) =>
            {
                // Status 100 is treated as a connection failure, as in onLoginDone; here it is
                // only logged.
                if (status == 100)
                {
                    UIHelper.Log("Cannot get version config", false);
                }
                if (status == (int)MessageID.SUCCESS) {

                    // get provider code by bundle
                    JSONObject providerByPackage = data["provider_by_package"];
                    if (providerByPackage != null)
                    {
                        // Walks the entries until the indexer yields null. There is no break, so
                        // if several keys equal the bundle identifier the last one wins.
                        for (int i = 0; providerByPackage[i] != null; i++)
                        {
                            if (Application.bundleIdentifier == providerByPackage.keys[i])
                            {
                                // Double quotes are trimmed from the ToString result; the same
                                // Trim is applied to every string read from data below.
                                Global._G.providerCode = providerByPackage[i].ToString().Trim(new char[] { '"' });

                            }
                        }
                    }


                    // get supported version
                    supported_versions = data["supported_versions"];

                    // get hotline
                    if (data["hotline"] != null && data["hotline"][0] != null)
                    {
                        // Only the first hotline entry is used.
                        string hotlineTemp = data["hotline"][0].ToString();
                        Global._G.hotline = hotlineTemp.Trim(new char[] { '"' });
                    }

                    // get downloadURL
                    JSONObject downloadURLs = data["download_urls"];
                    if (downloadURLs != null)
                    {
                        // The list is counted first, then scanned. The entry whose provider_code
                        // equals the resolved provider code supplies the link, latest version,
                        // fanpage and the current_versions list used as review versions; with
                        // duplicates the last match wins.
                        int numOfDownloadURL = 0;
                        for (int i = 0; downloadURLs[i] != null; i++)
                        {
                            numOfDownloadURL += 1;
                        }
                        for (int i = 0; i < numOfDownloadURL; i++)
                        {
                            if (Global._G.providerCode == downloadURLs[i]["provider_code"].ToString().Trim(new char[] { '"' }))
                            {
                                Global._G.downloadURL = downloadURLs[i]["link"].ToString().Trim(new char[] { '"' });
                                Global._G.latest_version = downloadURLs[i]["latest_version"].ToString().Trim(new char[] { '"' });
                                Global._G.fanpage = downloadURLs[i]["fanpage"].ToString().Trim(new char[] { '"' });
                                under_review_versions = downloadURLs[i]["current_versions"];
                            }
                        }
                    }

                    // check if is under_review_versions
                    if (under_review_versions)
                    {
                        int numOfUnderReviewVersion = 0;
                        for (int i = 0; under_review_versions[i] != null; i++)
                        {
                            numOfUnderReviewVersion += 1;
                        }
                        bool isUnderReview = false;
                        for (int i = 0; i < numOfUnderReviewVersion; i++)
                        {
                            if (Global._G.clientVersion == under_review_versions[i].ToString().Trim(new char[] { '"' }))
                            {
                                isUnderReview = true;
                            }
                        }
                        // underReview is only ever cleared here, never set; when the client
                        // version is listed in current_versions, whatever value Global._G already
                        // holds is kept.
                        if (!isUnderReview)
                        {
                            Global._G.underReview = false;
                        }


                        // if not vn or isUnderReview == false then show regmb num field
                        if (!Global._G.underReview || Global._G.location != "VN")
                        {
                            textRegMobile.gameObject.SetActive(true);
                        }
                    }

                    // check for force update
                    if (supported_versions && under_review_versions)
                    {
                        Global._G.forceDownload = true;
                        int numOfSupportedVersion = 0;
                        for (int i = 0; supported_versions[i] != null; i++)
                        {
                            numOfSupportedVersion += 1;
                        }
                        for (int i = 0; i < numOfSupportedVersion; i++)
                        {
                            Version clientVersion = new Version(Global._G.clientVersion);
                            Version supportedVersion = new Version(supported_versions[i].ToString().Trim(new char[] { '"' }));
                            if (clientVersion >= supportedVersion)
                            {
                                Global._G.forceDownload = false;
                            }
                        }
                    }



                    UIHelper.Log("Global._G.underReview: " + Global._G.underReview, true);
                    UIHelper.Log("Global._G.forceDownload: " + Global._G.forceDownload, true);



                    // Auto Login
                    AutoLogin();

                    hotline.text = "Hotline: " + Global._G.hotline;
                    version.text = "ElroVio " + Global._G.clientVersion + " - " + Global._G.providerCode;
                }

                // get api token
                Action<int> action = (status1) =>
                {
                };
                // A token request starts on every config reply, with a callback that ignores its
                // status.
                StartCoroutine(TemplateWarpClient._wc.getAPIToken(action));
                // Checked for every status; when the config fails, the flag keeps whatever value
                // Global._G held before.
                if (Global._G.forceDownload)
                {
                    UIHelper.ShowPopup("CẬP NHẬT", "Đã có phiên bản mới của" + Global._G.gameName + ", bạn cần phải cập nhật phiên bản mới nhất để có thể tiếp tục chơi!", "Từ chối", null, "Đồng ý", () =>
                    {
                        Application.OpenURL(Global._G.downloadURL);
                    });
                }

        };
		// init button
		btn_login.onClick.AddListener(() => { OnLogin(); });
		btn_register.onClick.AddListener(() => { OnRegister(); });
		btn_quickplay.onClick.AddListener(()=> { QuickPlay(); });
        btn_facebook.onClick.AddListener(() => { LoginFacebook(); });
        btn_forgotPassword.onClick.AddListener(() => { ForgotPassword(); });
		btn_back.onClick.AddListener(() => { OnBack(); });
		btn_registerM.onClick.AddListener(() => { OnRegisterM(); });
        btnClose.onClick.AddListener(() => { OnClose(); });
        btnSend.onClick.AddListener(() => { OnSend(); });

        // Saved credentials prefill the fields, and the current text is kept when no key exists.
        // onLoginDone later saves from these fields, so an auto-login re-saves the same values.
        textLoginUsername.text = PlayerPrefs.GetString("username", textLoginUsername.text);
        textLoginPassword.text = PlayerPrefs.GetString("password", textLoginPassword.text);


        UIHelper.Init(Canvas);

        btn_quickplay.gameObject.SetActive(true);
        listInput = new List<InputField>();
        listInput.Add(textLoginUsername);
        listInput.Add(textLoginPassword);
        listInput.Add(textRegUsername);
        listInput.Add(textRegPassword);
        listInput.Add(textRegRepassword);
        listInput.Add(textRegMobile);
        listInput.Add(textMobile);
        listInput.Add(textAccount);
    }

    private void AutoLogin()
    {
        // saveLogin defaults to on when it was never stored.
        saveLogin.isOn = PlayerPrefs.GetInt ("saveLogin", 1) == 1 ? true : false;
        loginType = PlayerPrefs.GetInt("loginType", (int)LoginType.NONE);
        // Auto-login needs the save toggle on, a remembered method and Global._G.firstLogin.
        // loginType is read into the field so that onLoginDone saves the same method again.
        if (saveLogin.isOn && loginType != (int)LoginType.NONE && Global._G.firstLogin == true) {
            if (loginType == (int)LoginType.USER_PASS)
            {
                // login normal
                var _params = new loginRequest();
                _params.username = PlayerPrefs.GetString("username", string.Empty);
                _params.password = PlayerPrefs.GetString("password", string.Empty);
                TemplateWarpRequestBuilder.login(_params, (int)LoginType.USER_PASS);
            }
            else if (loginType == (int)LoginType.FACEBOOK)
            {
                // login with facebook
                var _params = new loginRequest();
                _params.fbId = PlayerPrefs.GetString("userFBId", string.Empty);
                _params.fbToken = PlayerPrefs.GetString("fbAccessToken", string.Empty);
                // Copied to the fields so that a successful reply re-saves the same Facebook id
                // and token.
                userFBId = _params.fbId;
                fbAccessToken = _params.fbToken;
                TemplateWarpRequestBuilder.login(_params, (int)LoginType.FACEBOOK);
            }
            else if (loginType == (int)LoginType.QUICK_LOGIN)
            {
                // login with QUICK_PLAY
                var _params = new loginRequest();
                // Quick login sends an empty request; the login type alone identifies it.
                TemplateWarpRequestBuilder.login(_params, (int)LoginType.QUICK_LOGIN);
            }
            UIHelper.Loading(true);
            UIHelper.Toast("Đang tự động đăng nhập", -130);
        }
    }

    void Update()
    {
        while (ExecuteOnMainThread.Count > 0)
        {
            ExecuteOnMainThread.Dequeue()();
        }
    }

    private void addListener() {
        // Each handler only enqueues, and the real handling runs in Update. Setting these
        // properties replaces any handler another screen installed.
        TemplateWarpClient._wc.onLoginDone = (status, data) => {
            ExecuteOnMainThread.Enqueue(() => {
                onLoginDone(status, data);
            });
        };
        TemplateWarpClient._wc.onRegisterDone = (status, data) => {
            ExecuteOnMainThread.Enqueue(() => {
                onRegisterDone(status, data);
            });
        };
        TemplateWarpClient._wc.onForgotPasswordDone = (status) => {
            ExecuteOnMainThread.Enqueue(() => {
                onForgotPasswordDone(status);
            });
        };
    }

    /// <summary>
    /// Detaches every callback, so replies arriving after leaving this scene are not routed here.
    /// </summary>
    private void removeListener() {
        TemplateWarpClient._wc.onLoginDone = null;
        TemplateWarpClient._wc.onRegisterDone = null;
        TemplateWarpClient._wc.onForgotPasswordDone = null;
    }

    public void onLoginDone(int resultCode, RootUserData rootUser)
    {
		string alert = string.Empty;
        // Only success stores the user. Codes 100 and 42 are compared as plain numbers alongside
        // the named codes, and unknown codes append the number to the message.
        if (resultCode == (int)MessageID.SUCCESS)
        {
            Global._G.user = rootUser.desc;
        }
        else if (resultCode == (int)MessageID.FAIL)
        {
            alert = "Đăng nhập thất bại, kiểm tra lại thông tin và thử lại" + " (" + resultCode + ")";
        }
        else if (resultCode == 100)
        {
            alert = "Kết nối thất bại, Vui lòng thử lại";
        }
        else if (resultCode == (int)MessageID.USER_IS_BLOCK)
        {
            alert = "Tài khoản của bạn đang bị khóa. Vui lòng liên hệ số hotline để biết thêm chi tiết";
        }
        else if (resultCode == 42)
        {
            alert = "Tài khoản đang được đăng nhập ở thiết bị khác. Vui lòng liên hệ số hotline để biết thêm chi tiết";
        }
        else {
            alert = "Kết nối thất bại, Vui lòng thử lại" + " (" + resultCode + ")";
        }

        // Any failure deletes the saved username and password so they are not reused; the saved
        // loginType and Facebook keys stay as they are.
        if (resultCode != (int)MessageID.SUCCESS)
        {
            UIHelper.ShowPopup("Thông báo", alert, "Đồng ý", () => {
                this.textLoginUsername.Select();
            });
            PlayerPrefs.DeleteKey("username");
            PlayerPrefs.DeleteKey("password");
            PlayerPrefs.Save();
        }
        else
        {
            // LoadScene completes in the next frame, so the preference writes below still run in
            // this call.
            OnGotoScene("list_game");
            PlayerPrefs.SetInt("saveLogin", saveLogin.isOn ? 1 : 0);
            PlayerPrefs.Save();
            // With the toggle off, only saveLogin=0 is stored, and AutoLogin then skips even
            // though older keys may remain.
            if (saveLogin.isOn)
            {
                // The other method's credentials are deleted so that only one set is kept; quick
                // login stores no credentials, only the method.
                if (loginType == (int)LoginType.USER_PASS)
                {//Login user default
                    PlayerPrefs.SetString("username", textLoginUsername.text);
                    PlayerPrefs.SetString("password", textLoginPassword.text);
                    PlayerPrefs.DeleteKey("userFBId");
                    PlayerPrefs.DeleteKey("fbAccessToken");
                }
                else if (loginType == (int)LoginType.FACEBOOK)
                {//Login user fb
                    PlayerPrefs.SetString("userFBId", userFBId);
                    PlayerPrefs.SetString("fbAccessToken", fbAccessToken);
                    PlayerPrefs.DeleteKey("username");
                    PlayerPrefs.DeleteKey("password");
                }
                PlayerPrefs.SetInt("loginType", loginType);
                PlayerPrefs.Save();
            }
        }

    }
    private void onRegisterDone(int resultCode, JSONObject data)
    {
		string alert = string.Empty;
        if (resultCode == (int)MessageID.SUCCESS)
        {
            // The name comes from Global._G.user, which OnRegisterM filled before sending.
            alert = "Bạn đã đăng ký thành công tài khoản " + Global._G.user.userName;
            // data holds how many accounts this device has registered. "1" selects the
            // first-account message, and any other value is shown as this account's number.
            if (data["data"].ToString() == "1")
            {
                alert += ". Bạn đã đăng ký tài khoản đầu tiên trên thiết bị này. Đây sẽ là tài khoản duy nhất bạn nhận được các chính sách khuyến mãi của " + Global._G.gameName + " như thưởng đăng nhập hàng ngày.";
            }
            else
            {
                alert += ". Bạn đã đăng ký tài khoản thứ " + data["data"].ToString() + " trên thiết bị này. Tài khoản này sẽ không được nhận các chính sách khuyến mãi hàng ngày của " + Global._G.gameName + ".";
            }
        }
        else if (resultCode == (int)MessageID.FAIL)
        {
            alert = "Đăng ký thất bại. Vui lòng kiểm tra thông tin và thử lại";
        }
        else if (resultCode == (int)MessageID.USER_IS_EXIST)
        {
            alert = "Tài khoản đã tồn tại, hãy đăng ký tài khoản khác";
        }
        else if (resultCode == (int)MessageID.PASSWORD_LENGTH_ERROR)
        {
            alert = "Mật khẩu phải từ 4 đến 12 kí tự";
        }
        else if (resultCode == (int)MessageID.PASSWORD_SAME_USERNAME)
        {
            alert = "Mật khẩu không được trùng với tên đăng nhập";
        }
        else if (resultCode == (int)MessageID.OVERLIMIT_USER_CREATE_IN_DEVICE)
        {
            alert = "Vượt quá số tài khoản được đăng ký trên một thiết bị";
        }
        else if (resultCode == (int)MessageID.USER_NAME_ERROR)
        {
            alert = "Tên đăng nhập chỉ bao gồm 4 đến 25 kí tự chữ và số, không có kí tự đặc biệt";
        }
        else {
            alert = "Kết nối thất bại, Vui lòng thử lại" + " (" + resultCode + ")";
        }
        if (resultCode == (int)MessageID.SUCCESS)
        {
            // Confirming the popup logs in with the newly registered credentials and copies them
            // into the login fields, so a saved login stores them.
            UIHelper.ShowPopup("Đăng ký", alert, "Đồng ý", () => {
                var _params = new loginRequest();
                _params.username = Global._G.user.userName;
                _params.password = Global._G.user.password;
                textLoginUsername.text = _params.username;
                textLoginPassword.text = _params.password;
                TemplateWarpRequestBuilder.login(_params, (int)LoginType.USER_PASS);
                loginType = (int)LoginType.USER_PASS;
            });

        }
        else {
            UIHelper.Toast(alert, -130);
        }
    }

    private void onForgotPasswordDone(int status) {
        string alert = string.Empty;
        // Code 100 is a connection failure; every reply, success or not, closes the recovery
        // panel.
        if (status == (int)MessageID.SUCCESS)
        {
            alert = "Gửi yêu cầu thành công, mật khẩu sẽ được gửi về sdt của bạn sau giây lát";
        }
        else if (status == 100)
        {
            alert = "Kết nối thất bại, vui lòng thử lại";
        }
        else if (status == (int)MessageID.ACCOUNT_NOT_EXIST)
        {
            alert = "Không tồn tại người sử dụng, Vui lòng thử lại";
        }
        else if (status == (int)MessageID.MOBILE_NOT_EXIST)
        {
            alert = "Không có số điện thoại, yêu cầu bị từ chối";
        }
        else if (status == (int)MessageID.MOBILE_NOT_MATCH)
        {
            alert = "Số điện thoại không đúng, vui lòng thử lại";
        }
        else {
            alert = "Đã có lỗi xảy ra, vui lòng thử lại" + " (" + status + ")";
        }
        UIHelper.Toast(alert, -130);
        OnClose();
    }

    private void OnGotoScene(string _sceneName) {

        // Callbacks are detached before the scene changes.
        removeListener();
        SceneManager.LoadScene (_sceneName);
    }

	private void OnBack()
	{
		registerGroup.Hide ();
	}
    public void OnLogin()
    {
        // OnLogin, OnRegisterM, QuickPlay and LoginFacebook each stop first on a forced update,
        // showing a popup whose accept button opens the download link.
        if (Global._G.forceDownload)
        {
            UIHelper.ShowPopup("CẬP NHẬT", "Đã có phiên bản mới của" + Global._G.gameName + ", bạn cần phải cập nhật phiên bản mới nhất để có thể tiếp tục chơi!", "Từ chối", null, "Đồng ý", () =>
            {
                Application.OpenURL(Global._G.downloadURL);
            });
            return;
        }
        if (string.IsNullOrEmpty(textLoginUsername.text) || string.IsNullOrEmpty(textLoginPassword.text))
        {
            UIHelper.Toast("Bạn cần nhập tên đăng nhập, mật khẩu", -130);
        }
        else {
            //login normal
            var _params = new loginRequest();
            _params.username = textLoginUsername.text;
            _params.password = textLoginPassword.text;
            TemplateWarpRequestBuilder.login(_params, (int)LoginType.USER_PASS);
            // Setting loginType after the send still precedes the reply's handling, because
            // replies wait in the queue for Update.
            loginType = (int)LoginType.USER_PASS;
            UIHelper.Loading(true);
            UIHelper.Toast("Đang đăng nhập", -130);
        }
    }

	public void OnHideLogin()
	{
        loginGroup.Hide ();
	}

	private void OnRegister()
	{
        registerGroup.Show("Đăng ký", string.Empty, string.Empty);
	}
    private void OnClose()
    {
        forgotPassword.Hide();
    }
	private void OnRegisterM()
	{
        if (Global._G.forceDownload)
        {
            UIHelper.ShowPopup("CẬP NHẬT", "Đã có phiên bản mới của" + Global._G.gameName + ", bạn cần phải cập nhật phiên bản mới nhất để có thể tiếp tục chơi!", "Từ chối", null, "Đồng ý", () =>
            {
                Application.OpenURL(Global._G.downloadURL);
            });
            return;
        }
        string alert = string.Empty;
        // These are exact empty-string checks, so whitespace-only input is passed on to the
        // server.
        if (textRegUsername.text == string.Empty || textRegPassword.text == string.Empty || textRegRepassword.text == string.Empty)
        {
            alert = "Bạn cần nhập tên đăng nhập, mật khẩu và nhập lại mật khẩu";
        }
        else if (textRegPassword.text != textRegRepassword.text)
        {
            alert = "Mật khẩu và nhập lại mật khẩu phải giống nhau";
        }
        else
        {
            var _params = new Hashtable();
            _params.Add("username", textRegUsername.text);
            _params.Add("password", textRegPassword.text);
            // Stored globally before sending, so that onRegisterDone and its login popup can read
            // them.
            Global._G.user.userName = textRegUsername.text;
            Global._G.user.password = textRegPassword.text;
            // Mobile is optional and is sent only when entered.
            if (textRegMobile.text != string.Empty)
            {
                _params.Add("mobile", textRegMobile.text);
            }

            // Without an API token, one is fetched first and registration runs from its callback;
            // if the token request fails, only a toast is shown.
            if (TemplateWarpClient._wc.apiToken == null)
            {
                Action<int> action = (status) =>
                {
                    if (status == (int)MessageID.SUCCESS)
                    {
                        StartCoroutine(TemplateWarpClient._wc.register(_params));
                    }
                    else
                    {
                        UIHelper.Toast("Kết nối thất bại, vui lòng thử lại", -130);
                    }

                };
                StartCoroutine(TemplateWarpClient._wc.getAPIToken(action));
            }
            else
            {
                StartCoroutine(TemplateWarpClient._wc.register(_params));
            }

        }
        // alert is set only by the local checks; server replies are reported by onRegisterDone.
        if (alert != string.Empty)
        {
            UIHelper.Toast(alert, -130);
		}
    }
    private void QuickPlay () {
        if (Global._G.forceDownload)
        {
            UIHelper.ShowPopup("CẬP NHẬT", "Đã có phiên bản mới của" + Global._G.gameName + ", bạn cần phải cập nhật phiên bản mới nhất để có thể tiếp tục chơi!", "Từ chối", null, "Đồng ý", () =>
            {
                Application.OpenURL(Global._G.downloadURL);
            });
            return;
        }
        var _params = new loginRequest();
        TemplateWarpRequestBuilder.login(_params, (int)LoginType.QUICK_LOGIN);
        loginType = (int)LoginType.QUICK_LOGIN;
        UIHelper.Loading(true);
        UIHelper.Toast("Đang đăng nhập", -130);
    }



    #region FACEBOOK

    public void ForgotPassword()
    {
        loginGroup.Hide();
        // The recovery panel opens half a second after the login panel starts hiding, through a
        // DOTween delayed call.
        DOVirtual.DelayedCall(0.5f, () =>
        {
            forgotPassword.Show("Tìm lại mật khẩu", string.Empty, string.Empty);
        });
    }
    private void LoginFacebook()
    {
        if (Global._G.forceDownload)
        {
            UIHelper.ShowPopup("CẬP NHẬT", "Đã có phiên bản mới của" + Global._G.gameName + ", bạn cần phải cập nhật phiên bản mới nhất để có thể tiếp tục chơi!", "Từ chối", null, "Đồng ý", () =>
            {
                Application.OpenURL(Global._G.downloadURL);
            });
            return;
        }
        if (FB.IsInitialized)
        {
            this.CallFBLogin();
        }
        else
        {
            // OnInitComplete continues to CallFBLogin once the SDK is ready; OnHideUnity only
            // records the pause state.
            FB.Init(OnInitComplete, OnHideUnity);
        }
    }
    private void OnInitComplete()
    {
        this.LastResponse = "Success Response: OnInitComplete Called\n";
        string logMessage = string.Format(
            "OnInitCompleteCalled IsLoggedIn='{0}' IsInitialized='{1}'",
            FB.IsLoggedIn,
            FB.IsInitialized);
        if (AccessToken.CurrentAccessToken != null)
        {
            UIHelper.Log(AccessToken.CurrentAccessToken.ToString(), false);
        }
        this.CallFBLogin();
    }

    /// <summary>
    /// LastResponse only records the outcome. Whether a server login is sent depends solely on
    /// FB.IsLoggedIn, so an error or cancel with an existing session still logs in.
    /// </summary>
    protected void HandleResult(IResult result)
    {
        if (result == null)
        {
            this.LastResponse = "Null Response\n";
            return;
        }

        // Some platforms return the empty string instead of null.
        if (!string.IsNullOrEmpty(result.Error))
        {
            this.LastResponse = "Error Response:\n" + result.Error;
        }
        else if (result.Cancelled)
        {
            this.LastResponse = "Cancelled Response:\n" + result.RawResult;
        }
        else if (!string.IsNullOrEmpty(result.RawResult))
        {
            this.LastResponse = "Success Response:\n" + result.RawResult;
        }
        else
        {
            this.LastResponse = "Empty Response\n";
        }

        if (FB.IsLoggedIn)
        {
            //Get Access Token to User login
            UIHelper.Log("Send login with facebook to Server", false);

            UIHelper.Log(AccessToken.CurrentAccessToken.UserId, false);

            //login facebook
            var _params = new loginRequest();
            // The SDK user id and token are sent, and kept in fields for onLoginDone to save.
            _params.fbId = Facebook.Unity.AccessToken.CurrentAccessToken.UserId;
            _params.fbToken = Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
            userFBId = _params.fbId;
            fbAccessToken = _params.fbToken;
            TemplateWarpRequestBuilder.login(_params, (int)LoginType.FACEBOOK);
            loginType = (int)LoginType.FACEBOOK;
            UIHelper.Loading(true);
            UIHelper.Toast("Đang đăng nhập", -130);
        }
        else
        {
            UIHelper.Toast("Không thể đăng nhập vào facebook, vui lòng thử lại!", -130);
        }
    }

    private void CallFBLogin()
    {
        // The read permissions requested at login; HandleResult receives the outcome.
        var perms = new List<string>() { "public_profile", "email", "user_friends" };
        FB.LogInWithReadPermissions(perms, this.HandleResult);
    }

    private void OnHideUnity(bool isGameShown)
    {
        this.LastResponse = string.Format("Success Response: OnHideUnity Called {0}\n", isGameShown);
    }
    #endregion

    private void OnSend()
    {

        string alert = string.Empty;
        // Both fields are required, and the mobile length must be 9 to 12 characters inclusive: 10
        // characters pass, 8 or 13 fail.
        if (textAccount.text == string.Empty || textMobile.text == string.Empty)
        {
            alert = "Bạn cần nhập số điện thoại và tên đăng nhập để lấy lại tài khoản";
        }
        else if (textMobile.text.Length < 9 || textMobile.text.Length > 12)
        {
            alert = "Số điện thoại không hợp lệ";
        }
        else
        {
            var _params = new Hashtable();
            _params.Add("username", textAccount.text);
            _params.Add("mobile", textMobile.text);
            // Same token-first pattern as OnRegisterM; the server's answer arrives through
            // onForgotPasswordDone.
            if (TemplateWarpClient._wc.apiToken == null)
            {
                Action<int> action = (status) =>
                {
                    if (status == (int)MessageID.SUCCESS)
                    {
                        StartCoroutine(TemplateWarpClient._wc.forgotPassword(_params));
                    }
                    else
                    {
                        alert = "Kết nối thất bại, vui lòng thử lại";
                        UIHelper.Toast(alert, -130);
                    }

                };
                StartCoroutine(TemplateWarpClient._wc.getAPIToken(action));
            }
            else
            {
                StartCoroutine(TemplateWarpClient._wc.forgotPassword(_params));
            }

        }
        // Toasts only local validation errors; the token-failure branch in the lambda shows its
        // own toast.
        if (alert != string.Empty)
        {
            UIHelper.Toast(alert, -130);
        }

    }

	/// <summary>
	/// Parses a query string of key=value pairs separated by '&amp;'. pc sets the provider code, ch
	/// the ref code and lt the saved loginType. un and pw set the saved user name and password, or
	/// the Facebook id and token, depending on the loginType stored at that moment, so an lt pair
	/// placed before them decides where they go.
	/// </summary>
	private void getProviderCode()
	{
        string url = string.Empty;
        if (!string.IsNullOrEmpty(url))
		{
			string[] parameters = url.Split('&');
			for (var i = 0; i < parameters.Length; i++) {
				string[] temp = parameters [i].Split ('=');
				if (temp [0] == "pc")
				{
					Debug.Log(temp[1]);
					Global._G.providerCode = temp[1];
				}
				if (temp[0] == "ch") {
					Debug.Log(temp[1]);
					Global._G.refCode = temp[1];
				}
				if (temp[0] == "lt" && !string.IsNullOrEmpty(temp[1])) {
					Debug.Log(temp[1]);
					PlayerPrefs.SetInt("loginType", int.Parse(temp[1]));
					PlayerPrefs.Save();
				}
				if (temp[0] == "un") {
					Debug.Log(temp[1]);
					// if username or userfb then set
					int loginType = PlayerPrefs.GetInt("loginType", (int)LoginType.NONE);
					if (loginType == (int)LoginType.USER_PASS)
					{
						PlayerPrefs.SetString("username", temp[1]);
					}
					else if (loginType == (int)LoginType.FACEBOOK)
					{
						PlayerPrefs.SetString("userFBId", temp[1]);
					}
					PlayerPrefs.Save();
				}
				if (temp[0] == "pw") {
					Debug.Log(temp[1]);
					// if password or token then set
					int loginType = PlayerPrefs.GetInt("loginType", (int)LoginType.NONE);
					if (loginType == (int)LoginType.USER_PASS)
					{
						PlayerPrefs.SetString("password", temp[1]);
					}
					else if (loginType == (int)LoginType.FACEBOOK)
					{
						PlayerPrefs.SetString("fbAccessToken", temp[1]);
					}
					PlayerPrefs.Save();
				}
			}
		}
	}

    public void ShowLogin()
    {
        loginGroup.Show("Đăng nhập", string.Empty, string.Empty);
    }
    public void ShowRegister()
    {

        registerGroup.Show("ĐĂNG KÝ", string.Empty, string.Empty);
    }
}
