/*
 * Boots the scene and acts as its singleton. Awake registers the instance and turns off Unity
 * logging. Start broadcasts OnInit and then OnStart down the hierarchy, loads an ad and, one frame
 * later, routes to the home scene, a game mode or the current level according to how the app was
 * launched. It also handles Escape and parses launch URLs into a command plus query parameters.
 * Its string handlers turn platform results for gift codes, level and config updates into dialogs,
 * balance changes, a "giftCodeCompleted" event or calls on other controllers.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using SimpleJSON;

public class GameMaster : MonoBehaviour
{
    private void Awake()
    {
        // Set in Awake so other objects can reach it from their own Start; OnDestroy clears it.
        Instance = this;
        // Disables logging through Debug for the whole app, not only for this object.
        UnityEngine.Debug.unityLogger.logEnabled = false;
        ReportHelper.Initiazlize();
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    private void Start()
    {
        canvas.worldCamera = Camera.main;
        canvas.sortingLayerName = "Leave";

        // OnInit reaches this object and all its children before any of them gets OnStart.
        // DontRequireReceiver keeps objects without these methods from raising errors.
        BroadcastMessage("OnInit", SendMessageOptions.DontRequireReceiver);
        BroadcastMessage("OnStart", SendMessageOptions.DontRequireReceiver);

        // Check IsFirstRun
        // recordWinfo if not firstrun.
        if (!UserStrategy.IsFirstLaunch()) PlatformUtils.Recordwin();

        AppHintRewardAd.SupplyAd.LoadAd();

        StartCoroutine(GotoScene());
    }

    private System.Collections.IEnumerator GotoScene()
    {
        yield return new WaitForEndOfFrame();

        // Routing: a normal launch goes home. A notification launch with lucky spin goes to the
        // current level. One with a positive game mode starts that mode in try mode. Any other
        // notification launch falls through to the current level at 244.
        if (PlatformUtils.IsLaunchFromNotification())
        {
            int launchGameMode = PlatformUtils.GetNewGameMode();
            Reg.ShouldLaunchLuckySpin = PlatformUtils.ShouldLaunchLuckySpin();
            if (Reg.ShouldLaunchLuckySpin)
            {
                LevelController.Instance.GotoCurrentLevel();
                yield break;
            }
            else if (launchGameMode > 0)
            {
                Reg.isInTryMode = true;
                SceneHelper.StartGameMode(launchGameMode, false);
                yield break;
            }
        }
        else
        {
            // Clears the flag on normal launches so an earlier value is not reused.
            Reg.ShouldLaunchLuckySpin = false;
            SceneHelper.GotoHomeScene(false);
            yield break;
        }

        LevelController.Instance.GotoCurrentLevel();
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
            OnEscape();
    }

    private void OnEscape()
    {
        // Escape is ignored while a scene is loading.
        if (ScenesController.Instance.IsSceneLoading)
            return;
        SceneHelper.OnEscape();
    }

    #region Handle URL Schemes
    public string OpenCommand { get; private set; }
    public Dictionary<string, string> OpenParameters { get; private set; }

    /// <summary>
    /// hasChecked is set before the URL is read, so later calls do nothing even when the first call
    /// found no URL.
    /// </summary>
    public void TryCheck()
    {
        if (this.hasChecked)
            return;

        this.hasChecked = true;

        string url = this.GetLaunchUrl();
        if (!string.IsNullOrEmpty(url))
        {
            ParseOpenUrl(url);
        }
    }

    private string GetLaunchUrl()
    {
        return PlatformUtils.GetLaunchURLString();
    }

    /// <summary>
    /// Clearing both properties first keeps a failed parse from leaving earlier values behind. A
    /// URL with host giftcode and query code=AB12 yields command "giftcode" and parameters {code:
    /// AB12}.
    /// </summary>
    private bool ParseOpenUrl(string url)
    {
        OpenCommand = null;
        OpenParameters = null;

        if (string.IsNullOrEmpty(url))
        {
            return false;
        }

        // The Uri constructor throws on a malformed or relative string, and this method does not
        // catch it.
        Uri uri = new Uri(url);

        string command = uri.Host;

        if (string.IsNullOrEmpty(command))
        {
            return false;
        }

        this.OpenCommand = command;
        this.OpenParameters = ParseQueryParameters(uri);

        return true;
    }

    private Dictionary<string, string> ParseQueryParameters(Uri uri)
    {
        // Returns null rather than an empty dictionary when there is no query; HandleOpenCommand
        // checks for null.
        if (uri == null || uri.Query.Length == 0)
        {
            return null;
        }

        // Trace for query ?a=1&b=x=y;a=2: the pair b=x=y splits into b, x, y and its value is
        // rejoined as x=y. The repeated key a becomes "1,2", and a bare key gets an empty string.
        // Because empty pieces are dropped, a==b gives a the value b. Values stay as Uri.Query
        // holds them, with no decoding here.
        var parameters = uri.Query.TrimStart('?').Split(new[] { '&', ';' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(parameter => parameter.Split(new[] { '=' }, StringSplitOptions.RemoveEmptyEntries))
            .GroupBy(parts => parts[0],
                     parts => parts.Length > 2 ? string.Join("=", parts, 1, parts.Length - 1) :
                     (parts.Length > 1 ? parts[1] : string.Empty))
            .ToDictionary(grouping => grouping.Key,
                          grouping => string.Join(",", grouping.ToArray()));

        return parameters;
    }

    private void HandleOpenURL(string url)
    {
        if (this.ParseOpenUrl(url))
        {
            this.HandleOpenCommand(this.OpenCommand, this.OpenParameters);
        }
    }

    private void HandleOpenCommand(string command, Dictionary<string, string> parameters)
    {
        // Only giftcode is acted on, and only when a code parameter exists; other commands are
        // ignored.
        switch (command)
        {
        case "giftcode":
            if (parameters == null || !parameters.ContainsKey("code"))
            {
                return;
            }

            string code = parameters["code"];
            this.TryVerifyGiftCode(code);
            break;
        }
    }

    /// <summary>
    /// The loading panel is shown only when PlatformUtils reports success; the callback or error
    /// handler hides it again.
    /// </summary>
    public bool TryVerifyGiftCode(string giftcode)
    {
        bool success = PlatformUtils.TryVerifyGiftCode(giftcode);
        if (success)
        {
            ScenesController.Instance.ShowLoadingPanel();
        }

        return success;
    }

    private void OnGiftCodeVerificationCallback(string value)
    {
        ScenesController.Instance.HideLoadingPanel();

        GiftCodeResponse response = new GiftCodeResponse();

        // Any exception during parsing becomes Unknown with a fixed message, so the failure path
        // still shows a prompt.
        try
        {
            JSONNode jsonNode = JSON.Parse(value);
            // Codes 201 and 303 both map to Invalid; every non-zero code copies msg.
            switch (jsonNode["code"].AsInt)
            {
            case 0:
                response.status = GiftCodeResponse.Status.Ok;

                JSONNode diamond = jsonNode["data"]["params"]["diamond"];
                if (diamond != null)
                {
                    response.diamond = diamond.AsInt;
                }
                else
                {
                    response.diamond = 0; // Do not need diamond.
                }

                break;

            case 101:
                response.status = GiftCodeResponse.Status.NoCode;
                response.message = jsonNode["msg"].Value;
                break;

            case 201:
                response.status = GiftCodeResponse.Status.Invalid;
                response.message = jsonNode["msg"].Value;
                break;

            case 301:
                response.status = GiftCodeResponse.Status.Failed;
                response.message = jsonNode["msg"].Value;
                break;

            case 302:
                response.status = GiftCodeResponse.Status.Expired;
                response.message = jsonNode["msg"].Value;
                break;

            case 303:
                response.status = GiftCodeResponse.Status.Invalid;
                response.message = jsonNode["msg"].Value;
                break;

            default:
                response.status = GiftCodeResponse.Status.Unknown;
                response.message = jsonNode["msg"].Value;
                break;
            }
        }
        catch (Exception)
        {
            response.status = GiftCodeResponse.Status.Unknown;
            response.message = "Unknown error.";
        }

        // The balance is read before the change and passed with the amount. The third dialog
        // argument is diamond/240, but never below 3: 100 gives 3 and 1200 gives 5.
        if (response.status == GiftCodeResponse.Status.Ok)
        {
            PlatformUtils.ReportEvent("gift_code", "success", string.Empty);
            if (response.diamond > 0)
            {
                int balance = CurrencyController.GetBalance();
                CurrencyController.ChangeBalanceBy(response.diamond, true);
                ReportHelper.BalanceChange("gift_code", response.diamond);

                DialogController.Instance.CloseDialog(Dialog.DialogType.GiftCodeDialog);
                DialogController.Instance.ShowDialog(
                    Dialog.DialogType.CollectDiamondsDialog,
                    DialogShow.OVER_CURRRENT,
                    new CollectDiamondsDialogParam(balance, response.diamond, Mathf.Max(3, response.diamond / 240)));
            }
        }
        else
        {
            PlatformUtils.ReportEvent("gift_code", "fail", string.Empty);
            // The prompt appears only when there is a message.
            if (!string.IsNullOrEmpty(response.message))
            {
                PromptDialogParam param = new PromptDialogParam(response.message);
                DialogController.Instance.ShowDialog(Dialog.DialogType.PromptDialog, DialogShow.OVER_CURRRENT, param);
            }
        }

        // Sent for every outcome, after any dialog is shown.
        Reg.EventDispatcher.DispatchEventWith<GiftCodeResponse>("giftCodeCompleted", response);
    }

    private void OnGiftCodeVerificationError(string value)
    {
        ScenesController.Instance.HideLoadingPanel();

        GiftCodeResponse response = new GiftCodeResponse();
        response.status = GiftCodeResponse.Status.Unknown;
        response.message = "Network Error.";

        // Unlike the callback, this path reports no analytics event and shows no dialog.
        Reg.EventDispatcher.DispatchEventWith<GiftCodeResponse>("giftCodeCompleted", response);
    }

    #endregion
    private void OnReUpdate()
    {
        PlatformUtils.getConfigString(1);
    }

    public static GameMaster Instance
    {
        get;
        private set;
    }

    /// <summary>
    /// Will be called by native code.
    /// </summary>
    /// <param name="levelString">Level string.</param>
    private void OnLevelInfoUpdate(string levelString)
    {
        // The updated flag is set for any non-empty string. Only integers reach HandleLevelString,
        // so "25" passes 25 and "abc" is dropped after setting the flag.
        if (!string.IsNullOrEmpty(levelString))
        {
            Reg.IsLevelStringUpdated = true;
            if (null != LevelController.Instance)
            {
                int levelInt = 0;
                if (int.TryParse(levelString, out levelInt))
                {
                    LevelController.Instance.HandleLevelString(levelInt, false);
                }
            }
        }
    }

    /// <summary>
    /// Will be called by native code.
    /// </summary>
    /// <param name="configString">Config string.</param>
    private void OnHomeConfigRefreshCallback(string configString)
    {
        // The config is dropped when no PlayModeController exists.
        if (null != PlayModeController.Instance)
        {
            PlayModeController.Instance.SetServerConfig(configString);
        }
    }
    private void OnKeywordCallback(string keyword)
    {
        if (null != PlayModeController.Instance)
        {
            PlayModeController.Instance.SetKeyword(keyword);
        }
    }
    public Canvas canvas;

    /// <summary>
    /// Guard that makes TryCheck run its URL check at most once per instance.
    /// </summary>
    private bool hasChecked;
}
