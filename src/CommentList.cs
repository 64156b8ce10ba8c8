/*
 * Pages a chapter's comments from the network into a list and sends the player's own comment,
 * adding it the first time and updating it after that.
 */
using Book;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CommentList : Base
{
    public InputField playerComment;
    public CommentItem itemPrefab;
    public RectTransform itemContainer;
    public Button moreButton;

    private int count = 10;
    private long chapterId;
    /// <summary>
    /// Paging cursor: after each page it becomes the smallest id returned, and it is passed as
    /// start for the next request.
    /// </summary>
    private long start;
    private bool commentExist = false;

    public CommentList Setup(long commentChapterId, long commentStart, int commentCount)
    {
        chapterId = commentChapterId;
        start = commentStart;
        count = commentCount;
        return this;
    }

    public void DownloadMoreComments()
    {
        gameManager.network.GetComments(chapterId, start, count, (userComment, otherComments) =>
        {
            // A short page means nothing is left: with count 10, a page of 7 hides the more
            // button.
            if (otherComments.Count < count)
                moreButton.gameObject.SetActive(false);

            if (otherComments.Count > 0)
                start = otherComments.FindMin(x => x.id).id;

            DisplayComments(userComment, otherComments);
        });
    }

    public void SendComment(System.Action<string> callback)
    {
        var msg = playerComment.text.Trim().CleanFromCode();
        // Messages of two characters or fewer after Trim and CleanFromCode are not sent, and the
        // callback gets an empty string.
        if (msg.Length > 2)
        {
            if (commentExist)
            {
                gameManager.network.UpdateComment(chapterId, msg, res =>  callback(msg) );
            }
            else
            {
                gameManager.network.AddComment(chapterId, msg, res =>
                {
                    commentExist = true;
                    callback(msg);
                });
            }
        }
        else
        {
            callback(string.Empty);
        }
    }

    private void DisplayComments(CommentItemData ownComment, List<CommentItemData> items)
    {
        // Only a comment by the current profile fills the input and switches later sends to an
        // update.
        if (ownComment != null && ownComment.playerId == BookManager.profile.id)
        {
            commentExist = true;
            playerComment.text = ownComment.comment;
        }

        foreach (var item in items)
            itemPrefab.Clone<CommentItem>(itemContainer).Setup(item);

        // Moves the more button's parent to the end so it stays below the rows just added.
        moreButton.transform.parent.SetAsLastSibling();
    }
}
