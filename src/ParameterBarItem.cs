using UnityEngine.UI;
using System;
using TelreTro;
using Book;

/// <summary>
/// Item for parameters in parameter bar
/// </summary>
public class ParameterBarItem : Base
{
    #region VARIABLES
    public LocalText paramValue;            // Parameter value to display
    public Image paramIcon;                 // Parameter icon to display
    /// <summary>
    /// Kept public so the click handler can read the parameter's name and icon.
    /// </summary>
    public ParameterInfo data;              // Parameter data
    /// <summary>
    /// Only UpdateData sets this; before the first call it is zero.
    /// </summary>
    public int value { get; private set; }  // Current parametr value
    private ChapterProgress progress;       // Story progress
    private Action<ParameterBarItem> callbackFunc;// Callback after item selected
    #endregion

    #region METHODS
    /// <summary>
    /// Initialize the parameter item
    /// </summary>
    /// <param name="paramInfo">Parameter info</param>
    /// <param name="chProgress">Chapter progress</param>
    /// <param name="callback">Callback on item click</param>
    /// <returns>Current instance</returns>
    public ParameterBarItem Setup(ParameterInfo paramInfo, ChapterProgress chProgress, Action<ParameterBarItem> callback)
    {
        data = paramInfo;
        progress = chProgress;
        callbackFunc = callback;
        // A missing icon asset leaves the sprite null rather than failing.
        AssetItem icon = BookUtility.GetAssetItem(data.icon, AssetTypes.Icon);
        paramIcon.sprite = icon != null ? icon.preview : null;
        return this;
    }
    /// <summary>
    /// Update the parameter values
    /// </summary>
    /// <param name="paramIndex">Parameter index</param>
    /// <returns>Current instance</returns>
    public ParameterBarItem UpdateData(int paramIndex)
    {
        // The index is one-based and maps to param1..param3; any other index keeps the previous
        // value but still redraws it.
        switch (paramIndex)
        {
            // Reads from the shared progress object, so calling this again after rewards shows the
            // new totals.
            case 1: value = progress.param1; break;
            case 2: value = progress.param2; break;
            case 3: value = progress.param3; break;
        }
        paramValue.SetText(value.ToString());
        return this;
    }
    /// <summary>
    /// Handle clicking on the parameter
    /// </summary>
    public void OnClick()
    {
        // Clicks are ignored when Setup was given no callback.
        if (callbackFunc != null) callbackFunc(this);
    }
    #endregion
}
