/*
 * Groups the visual assets of one dialog theme as an AssetItem: a font, balloon, choice button,
 * timer, param border and hand sprites, plus colors and sizes for name, dialog, choice and param
 * text.
 */
using UnityEngine;
using TelreTro;
using System.Collections.Generic;

public class ThemeInfo : AssetItem
{
	#region inspetor

	[Header( "Theme Information:" )]
	public Font					font;
	public Sprite				characterBalloon;
	public Sprite				narratorBalloon;
	public Sprite				choiceButton;
	public Sprite				choiceButtonGold;
	public Sprite				choiceButtonSilver;
    public Sprite               timerBackground;
    public Sprite               timerCounter;
    public Sprite               paramBorder;
    public Sprite               hand;
    /// <summary>
    /// Unset colors start black and font sizes start at 10.
    /// </summary>
    public Color				nameFontColor			= Color.black;
	public int					nameFontSize			= 10;
	public Color				dialogFontColor			= Color.black;
	public int					dialogFontSize			= 10;
	public Color				choiceFontColor			= Color.black;
    public int					choiceFontSize			= 10;
    public Color                paramFontColor			= Color.black;
    public int                  paramFontSize			= 10;
    /// <summary>
    /// Starts as an empty list of character border sprites.
    /// </summary>
    public List<Sprite>         characterBorder			= new List<Sprite>();

	#endregion inspetor
}
