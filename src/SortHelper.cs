using UnityEngine;

public static class SortHelper {

    /// <summary>
    /// The sorting layer a transform draws in: that of the nearest Canvas above it (itself
    /// included), else that of the nearest Renderer above it, else the Default layer.
    /// </summary>
    public static SortingLayer GetSortingLayer (Transform transform) {
        int layerId = 0;

        Canvas canvas = transform.GetComponentInParent<Canvas>();
        if (canvas != null) {
            layerId = canvas.sortingLayerID;
        } else {
            Renderer renderer = transform.GetComponentInParent<Renderer>();
            if (renderer != null) {
                layerId = renderer.sortingLayerID;
            }
        }

        SortingLayer[] layers = SortingLayer.layers;
        for (int i = 0; i < layers.Length; i++) {
            if (layers[i].id == layerId) {
                return layers[i];
            }
        }
        // Default is always the first layer.
        return layers[0];
    }

}
