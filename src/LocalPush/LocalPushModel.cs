using System;
using Book;
using UnityEngine;

/// <summary>
/// The reminder sent when the player leaves: it names the last book read and fires a day later.
/// </summary>
public static class LocalPushModel
{
	public static void Initialize()
	{
		Debug.Log("LocalPush: ready");
	}

	public static void ScheduleNotification(BookData book)
	{
		// With no book read yet there is nothing to remind of.
		if (book == null)
			return;

		DeviceNotifications.Schedule(book.name, "داستانت نیمه‌کاره مانده؛ برگرد و ادامه‌اش بده!", DateTime.Now.AddDays(1));
	}
}
