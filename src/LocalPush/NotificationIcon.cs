/*
 * Lists eight icon choices for local push notifications, numbered from zero.
 */
using UnityEngine;

namespace LocalPush
{
    public enum NotificationIcon
    {
        Bell,
        Clock,
        Event,
        Heart,
        Message,
        Star,
        Sign,
        Logo
    }
}
