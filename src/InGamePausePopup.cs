/*
 * Pause popup built on BasePopup: OpenPopup hooks the device back press to resume and syncs the
 * sound toggle, and CloseDialog unhooks it after the base close. Resume, the fog background and
 * back press all close the dialog; rate, like and share go to SocialManager.
 */
using System;
using Lunar.DeviceInput;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class InGamePausePopup : BasePopup
{
    [Header("Setup")]
    [SerializeField] private Button rateBtn = null;
    [SerializeField] private Button resumeBtn = null;
    [SerializeField] private Button likeUsBtn = null;
    [SerializeField] private Button soundOnBtn = null;
    [SerializeField] private Button soundOffBtn = null;
    [SerializeField] private Button shareBtn = null;

    [SerializeField] Button fogButton;

    private void Start()
    {
        InitListener();
    }

    private void InitListener()
    {
        rateBtn.onClick.AddListener(OnRateClick);
        resumeBtn.onClick.AddListener(OnResumeClick);
        likeUsBtn.onClick.AddListener(OnLikeUsClick);
        soundOnBtn.onClick.AddListener(OnSoundOnClick);
        soundOffBtn.onClick.AddListener(OnSoundOffClick);
        shareBtn.onClick.AddListener(OnShareClicked);
        fogButton.onClick.AddListener(OnResumeClick);
    }

    public override void OpenPopup()
    {
        // Registered before base.OpenPopup so back press closes the popup while it is open;
        // CloseDialog removes the same method.
        BackPressEvent.Instance.AddSwallowBackPressListener(OnResumeClick);
        SetSoundVisible(AudioManager.Instance.isSoundOn);
        base.OpenPopup();
    }

    protected override void CloseDialog(Action callback = null)
    {
        base.CloseDialog(callback);
        BackPressEvent.Instance.RemoveSwallowBackPressListener(OnResumeClick);
    }

    private void OnRateClick()
    {
        SocialManager.Instance.RateApp();
    }

    private void OnResumeClick()
    {
        CloseDialog();
    }

    private void OnLikeUsClick()
    {
        SocialManager.Instance.LikeUs();
    }

    /// <summary>
    /// soundOnBtn is the one visible while sound is on, so tapping it turns sound off and swaps to
    /// soundOffBtn; OnSoundOffClick mirrors this.
    /// </summary>
    private void OnSoundOnClick()
    {
        AudioManager.TurnOffSound();
        SetSoundVisible(false);
    }

    private void OnSoundOffClick()
    {
        AudioManager.TurnOnSound();
        SetSoundVisible(true);
    }

    private void OnShareClicked()
    {
        SocialManager.Instance.ShareGame();
    }

    /// <summary>
    /// Exactly one of the two buttons is active at a time.
    /// </summary>
    private void SetSoundVisible(bool isSoundOn)
    {
        soundOnBtn.gameObject.SetActive(isSoundOn);
        soundOffBtn.gameObject.SetActive(!isSoundOn);
    }
}
