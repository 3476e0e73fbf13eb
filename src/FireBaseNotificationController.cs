/*
 * Subscribes to push messages from Awake until OnDestroy and copies each message's "type" and
 * "data" values into one shared NotificationToken, then sets isTokenRecieved; each message
 * overwrites the last, and a missing key leaves its field null.
 */
using Firebase.Messaging;
using UnityEngine;

/// <summary>
/// Keeps the last push message, whose Data names its type and data (a question id).
/// </summary>
public class FireBaseNotificationController : MonoBehaviour
{
    public static FireBaseNotificationController _instance;

    public bool isTokenRecieved;
    public NotificationToken firebaseNotificationToken = new NotificationToken();

    void Awake()
    {
        _instance = this;
        FirebaseMessaging.MessageReceived += OnMessageReceived;
    }

    void OnDestroy()
    {
        FirebaseMessaging.MessageReceived -= OnMessageReceived;
    }

    void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
        e.Message.Data.TryGetValue("type", out firebaseNotificationToken.type);
        e.Message.Data.TryGetValue("data", out firebaseNotificationToken.data);
        isTokenRecieved = true;
    }
}

[System.Serializable]
public class NotificationToken
{
    public string type;
    public string data;
}
