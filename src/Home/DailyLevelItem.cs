/*
 * Holds the four widgets of one daily-level slot, passed in by the constructor; SetCompleteState
 * only shows or hides the completion object.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyLevelItem
{
    private Image _level_icon_image;
    private Image _level_complete_image; 
    private Text _level_inde_text;
    private GameObject _level_complete;

    public DailyLevelItem(Image levelIconImage,Image levelCompleteImage,Text levelIndeText,GameObject levelComplete)
    {
        this._level_icon_image = levelIconImage;
        this._level_complete_image = levelCompleteImage;
        this._level_inde_text = levelIndeText;
        this._level_complete = levelComplete;
    }

    public void SetCompleteState(bool bIsComplete)
    {
        _level_complete.SetActive(bIsComplete);
    }
}
