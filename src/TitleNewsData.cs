/*
 * News entry built from a title, a timestamp and a JSON body, which JsonFx deserializes into a
 * message and an image file id.
 */
using System;
using UnityEngine;

using JsonFx.Json;

public class TitleNewsData
{
    public string Title;
    public DateTime Timestamp;
    public string Message;
    public string ImageFileId;
    
    public TitleNewsData(string title, string body, DateTime timestamp)
    {
        this.Title = title;
        this.Timestamp = timestamp;

        // Title and timestamp are set before parsing, so they survive a bad body.
        try
        {
            TitleNewsSerializedData serializedData = JsonReader.Deserialize<TitleNewsSerializedData>(body);

            this.Message = serializedData.Message;
            this.ImageFileId = serializedData.ImageFileId;
        }
        catch (Exception e)
        {
            // On a malformed body the error is logged, and Message and ImageFileId stay null.
            Debug.LogErrorFormat("Error: Title News {0} Json format is not setup correctly!", title);
            return;
        }
    }

    [Serializable]
    public class TitleNewsSerializedData
    {
        public string Message;
        public string ImageFileId;
    }
}
