using UnityEngine;
using System.ComponentModel;
using System.IO;

/// <summary>
/// Filled by JsonUtility, so field names must match the keys in the map JSON.
/// </summary>
[System.Serializable]
public struct ImageMap {
    public string identifier;
    public float moduleRelativeSize;
    public ImageMapElement[] elements;

    /// <summary>
    /// A default ImageMap has null elements and counts as invalid. This is what ImageMapper
    /// delivers when loading fails.
    /// </summary>
    public bool IsInvalid { get { return elements == null; } }

    /// <summary>
    /// Returns the first element matching id and, unless orderIndex is -1, matching orderIndex.
    /// With no match, or a null elements array, both coordinates are -1.
    /// </summary>
    public void GetElementPosition(string id, int orderIndex, out float xCoord, out float yCoord) {
        for (int j = 0; j < elements?.Length; j++) {
            if (elements[j].identifier == id) {
                if (orderIndex == -1 || elements[j].orderIndex == orderIndex) {
                    xCoord = elements[j].xcoord;
                    yCoord = elements[j].ycoord;
                    return;
                }
            }
        }
        xCoord = -1;
        yCoord = -1;
    }

    public void GetElement(string id, int orderIndex, out ImageMapElement element) {
        for (int j = 0; j < elements?.Length; j++) {
            if (elements[j].identifier == id) {
                if (orderIndex == -1 || elements[j].orderIndex == orderIndex) {
                    element = elements[j];
                    return;
                }
            }
        }
        // With no match the caller gets a new empty element (null identifier, zero coordinates),
        // never null.
        element = new ImageMapElement();
    }
}

public class ImageMapper {
    private const string path = "ImageMaps/";

    private string id;
    private string filePath;
    private BackgroundWorker worker;
    public delegate void OnLoadComplete(string id, ref ImageMap map);

    private OnLoadComplete loadCompletedEvent;

    /// <summary>
    /// Constructor. Doesn't immediately load any data.
    /// </summary>
    /// <param name="id">Name of the image map data set.</param>
    /// <param name="filename">Image map filename.</param>
    /// <param name="completion">Completion callback. First parameter will be the id passed to constructor</param>
    public ImageMapper(string id, string filename, OnLoadComplete completion) {
        this.id = id;
        this.loadCompletedEvent = completion;
        // The path is fixed here; LoadMapAsync always reads this one file.
        this.filePath = Path.Combine(Application.streamingAssetsPath, path, filename);
    }

    /// <summary>
    /// Does the loading task on background thread.
    /// </summary>
    public void LoadMapAsync() {
        // Each call creates a new worker. RunWorkerCompleted is posted through the
        // SynchronizationContext captured when RunWorkerAsync is called.
        worker = new BackgroundWorker();
        worker.WorkerSupportsCancellation = true;
        worker.DoWork += PerformLoading;
        worker.RunWorkerCompleted += OnLoadCompleted;
        worker.RunWorkerAsync(argument: this.filePath);
    }

    /// <summary>
    /// Cancels and disposes of the background loading task and calls completion callback.
    /// </summary>
    public void CancelLoadAsync() {
        // Needs a prior LoadMapAsync, because worker is null before that. The worker may still
        // finish, but with the callback cleared, OnLoadCompleted skips it.
        worker.CancelAsync();
        worker.Dispose();
        loadCompletedEvent = null;
    }

    /// <summary>
    /// Do not call directly.
    /// Called from background worker OnWorkerAsync
    /// </summary>
    private void PerformLoading(object sender, DoWorkEventArgs e) {
        // Runs on a worker thread and reads only the path argument. A missing file leaves e.Result
        // null.
        string filePath = (string) e.Argument;
        if (File.Exists(filePath)) {
            var json = File.ReadAllText(filePath);
            ImageMap map = JsonUtility.FromJson<ImageMap>(json);
            e.Result = map;
        }
        else {
            Debug.LogWarning(string.Format("Image map for module does not exist! filepath : {0}", filePath));
        }
    }

    /// <summary>
    /// Do not call directly.
    /// Called from background worker OnWorkerCompleted.
    /// </summary>
    private void OnLoadCompleted(object sender, RunWorkerCompletedEventArgs e) {
        worker.Dispose();
        if (loadCompletedEvent != null) {
            // A parse exception (e.Error) or a missing file (null Result) both deliver a default
            // map, whose IsInvalid is true.
            ImageMap map = e.Error != null || e.Result == null ? new ImageMap() : (ImageMap) e.Result;
            loadCompletedEvent(id, ref map);
            // Cleared so the callback runs at most once.
            loadCompletedEvent = null;
        }
    }
}
