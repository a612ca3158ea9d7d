/*
 * Declares the contracts used by the save system and the app's other components: a SecurityMode
 * choice and interfaces for encrypting strings, JSON serialisation and file storage in the
 * QuickSave namespaces, plus global interfaces for a voice recognition engine, its receiver and
 * image-tracking callbacks. Only signatures are given here, so behaviour comes entirely from
 * whichever implementations are supplied.
 */
using CI.QuickSave.Core.Security;
using CI.QuickSave.Core.Serialisers;
using CI.QuickSave.Core.Storage;
using System.Collections.Generic;

namespace CI.QuickSave
{
    /// <summary>
    /// Chooses how saved text is protected: left as is, AES, or Base64.
    /// </summary>
    public enum SecurityMode
    {
        None,
        Aes,
        Base64
    }
}

namespace CI.QuickSave.Core.Security
{
    /// <summary>
    /// Mode and password are passed on every call, so nothing about them is held by the interface.
    /// </summary>
    public interface ICryptography
    {
        string Encrypt(string value, SecurityMode securityMode, string password);
        string Decrypt(string value, SecurityMode securityMode, string password);
    }
}

namespace CI.QuickSave.Core.Serialisers
{
    public interface IJsonSerialiser
    {
        string Serialise<T>(T value);
        T Deserialise<T>(string json);
    }
}

namespace CI.QuickSave.Core.Storage
{
    /// <summary>
    /// Saves report success as a bool, while Delete returns nothing.
    /// </summary>
    public interface IFileAccess
    {
        bool SaveString(string filename, string value);
        bool SaveBytes(string filename, byte[] value);
        string LoadString(string filename);
        byte[] LoadBytes(string filename);
        void Delete(string filename);
        bool Exists(string filename);
        IEnumerable<string> Files(bool includeExtensions);
    }
}


/// <summary>
/// Engine callbacks are addressed to a GameObject by the name given at initiation.
/// </summary>
public interface IVoiceLibrary {
    void InitiateVoiceEngine(string callbackGOName);
    void StartListening();
    void StopListening();
    void ListenTo(string[] phrases);
    void Destroy();
}

public interface IVoiceRecognizingReceiver {
    void RecognizerFinalSuccess(string message);
    void RecognizerPartialSuccess(string message);
    void RecognizerError(string message);
    void InitiateVoiceEngine(string callbackGOName);
    void InitiationComplete(string message);
}

/// <summary>
/// Tracking callbacks identify the target by name, and GetTrackableNames lists the names a receiver
/// handles.
/// </summary>
public interface ITrackReceivable {
    void OnTrackSuccess(string name);
    void OnTrackFailed(string name);
    List<string> GetTrackableNames();
}

public interface ImageTrackable {
    void OnTrackSuccess();
    void OnTrackFail();
}
