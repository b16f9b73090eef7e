/*
 * Drives a cross-promotion icon. The constructor looks up the child nodes once. ShowOtherGameIcon
 * picks an animation or effect variant. A click opens a remotely configured link, logs an event
 * and grants a one-time coin reward before hiding the icon. The reward badge follows
 * PlayerInfoData.HasClickFlowGuideBtn, which stays 0 until the first click that opens a link.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using FenvaNix;

public class ItemIconComponent : WPoolUIComponent
{
    private Button _button_icon;
    private RectTransform _effect_quan;
    private RectTransform _effect_guang;
    private VideoPlayer _videoPlayer;
    private Animator _icon_animator;
    private Text _text_award;
    private RectTransform _award;
    private IconType _icon_type;

    public ItemIconComponent(WPanel vPanel, RectTransform rectTf, IconType iconType) : base("item_icon_component", rectTf)
    {
        _button_icon = GetComponentInNode<Button>("button_icon");
        _effect_quan = GetComponentInNode<RectTransform>("effect_quan");
        _effect_guang = GetComponentInNode<RectTransform>("effect_guang");
        _videoPlayer = GetComponentInNode<VideoPlayer>("video_player");
        // The Animator comes from the same button_icon node as the Button; later code null-checks
        // it, so that node may have none.
        _icon_animator = GetComponentInNode<Animator>("button_icon");
        _text_award = GetComponentInNode<Text>("text_award");
        _award = GetComponentInNode<RectTransform>("award");
        _icon_type = iconType;

        // The badge starts hidden until ShowOtherGameIcon or ShowIcon decides from the click flag.
        _award.gameObject.SetActive(false);
        _button_icon.onClick.AddListener(OnClickIcon);
        Deal2Icon();
    }

    public override void DoDestroy()
    {
        _button_icon.onClick.RemoveListener(OnClickIcon);
        base.DoDestroy();
    }

    private void Prepared(VideoPlayer player)
    {
        player.Play();
    }

    /// <summary>
    /// 点击导流图标
    /// </summary>
    private void OnClickIcon()
    {
        // The counter grows on every click, even when no URL is configured.
        Singleton<PlayerInfoData>.Instance.ClickFlowGuideNumber++;
        string url = string.Empty;
        string eventName = string.Empty;
        string inGameUrlConfig = MagicSDKUtil.MagicGetOnlineParam("in_game_url");
        // Icon types other than homeIcon and overIcon leave url empty, so such a click only counts
        // and hides.
        switch (_icon_type)
        {
            case IconType.homeIcon:
                url = MagicSDKUtil.ParseUMengOnlineConfig(inGameUrlConfig, "guide_icon_url_home");
                eventName = "guide_button_home";
                break;
            case IconType.overIcon:
                url = MagicSDKUtil.ParseUMengOnlineConfig(inGameUrlConfig, "guide_icon_url_result");
                eventName = "guide_button_balance";
                break;
        }

        Debug.Log("flow guide url = " + url);
        if (!string.IsNullOrEmpty(url))
        {
            Application.OpenURL(url);
            MagicSDKUtil.MagicOnEvent(eventName);
            //首次点击奖励金币
            if (Singleton<PlayerInfoData>.Instance.HasClickFlowGuideBtn == 0)
            {
                // The reward is paid only while the flag is 0 and only after a non-empty URL was
                // opened; setting the flag to 1 makes every later click skip it.
                Singleton<PlayerInfoData>.Instance.coin += MyDefine.FLOW_GUIDE_COIN;
                Singleton<PlayerInfoData>.Instance.HasClickFlowGuideBtn = 1;
            }
        }

        // The icon is hidden whether or not a link was opened.
        HideIcon();
    }

    /// <summary>
    /// 显示导流图标
    /// </summary>
    public void ShowOtherGameIcon(int type)
    {
        _effect_guang.gameObject.SetActive(false);
        _effect_quan.gameObject.SetActive(false);
        if (Singleton<PlayerInfoData>.Instance.HasClickFlowGuideBtn == 0)
        {
            _award.gameObject.SetActive(true);
        }
        else
        {
            _award.gameObject.SetActive(false);
        }

        // Types 1 and 2 set aState to 2 and 1; types 3 and 4 set aState 0 and turn on the guang or
        // quan effect. Any other type leaves the video player and animator as they were.
        switch (type)
        {
            case 1:
                _videoPlayer.gameObject.SetActive(false);
                if (_icon_animator != null)
                {
                    _icon_animator.SetInteger("aState", 2);
                }

                break;
            case 2:
                _videoPlayer.gameObject.SetActive(false);
                if (_icon_animator != null)
                {
                    _icon_animator.SetInteger("aState", 1);
                }

                break;
            case 3:
                _videoPlayer.gameObject.SetActive(false);
                _effect_guang.gameObject.SetActive(true);
                if (_icon_animator != null)
                {
                    _icon_animator.SetInteger("aState", 0);
                }

                break;
            case 4:
                _videoPlayer.gameObject.SetActive(false);
                _effect_quan.gameObject.SetActive(true);
                if (_icon_animator != null)
                {
                    _icon_animator.SetInteger("aState", 0);
                }

                break;
            default:
                break;
        }

        ShowIcon();
    }

    public void HideIcon()
    {
        // Moving the button 1000 units left hides it without deactivating it; ShowIcon undoes this
        // by resetting the position to zero.
        _button_icon.gameObject.transform.localPosition = Vector3.left * 1000f;
    }

    public void ShowIcon()
    {
        _button_icon.gameObject.transform.localPosition = Vector3.zero;
        // The badge check is repeated so that calling ShowIcon on its own also refreshes the
        // badge.
        if (Singleton<PlayerInfoData>.Instance.HasClickFlowGuideBtn == 0)
        {
            _award.gameObject.SetActive(true);
        }
        else
        {
            _award.gameObject.SetActive(false);
        }
    }

    private void Deal2Icon()
    {
        _effect_quan.gameObject.layer = WDefine.Layer_UI;
        _effect_guang.gameObject.layer = WDefine.Layer_UI;
        // The badge text is FLOW_GUIDE_COIN with a plus sign; a value of 50 reads +50.
        _text_award.text = "+" + MyDefine.FLOW_GUIDE_COIN.ToString();
    }
}
