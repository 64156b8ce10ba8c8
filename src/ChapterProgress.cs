/*
 * Holds one chapter's saved reading state: status, dialog position, play time, the chosen
 * character's id, body, hair and name, three generic params and a rate. ProfileData stores these
 * per chapter and updates a stored one in place through CopyFrom.
 */
using UnityEngine;

[System.Serializable]
public class ChapterProgress
{
    #region public_member
    
    public int                  chapterId;
    public Status               status;                                 // 0:Reading, 1:Completed, 2:ReOpen
    public int                  dialogId;
    public int                  playTime;
    public int                  characterId;
    public int                  characterBody;
    public int                  characterHair;
    public string               characterName           = string.Empty;
    public int                  param1;
    public int                  param2;
    public int                  param3;
    public int                  rate;
    #endregion public_member

    #region cunstructor

    /// <summary>
    /// The only constructor takes the chapter id, so every other field starts at its default:
    /// status Reading, numbers zero, name empty.
    /// </summary>
    public ChapterProgress( int chapterId ) => this.chapterId = chapterId;

    #endregion

    #region interface
    /// <summary>
    /// Overwrites every field, chapterId included, so the target takes on src's id; src must not be
    /// null.
    /// </summary>
    public void CopyFrom( ChapterProgress src )
    {
        chapterId       = src.chapterId;
        status          = src.status;
        dialogId        = src.dialogId;
        playTime        = src.playTime;
        characterId     = src.characterId;
        characterBody   = src.characterBody;
        characterHair   = src.characterHair;
        characterName   = src.characterName;
        param1          = src.param1;
        param2          = src.param2;
        param3          = src.param3;
        rate            = src.rate;
    }
    #endregion interface

    #region enum

    public enum Status { Reading, Compeleted, ReOpen }

    #endregion enum
}
