/*
 * Holds a pixel color array with its width and height, taken from a texture or supplied directly,
 * and reads single pixels by coordinates.
 */
using UnityEngine;

public class BitmapData {
    public int height;
    public int width;

    private Color[] pixels;

    public BitmapData(Texture2D texture) {
        this.height = texture.height;
        this.width = texture.width;
        this.pixels = texture.GetPixels();
    }

    public BitmapData(Color[] _pixels, int _width, int _height) {
        this.height = _height;
        this.width = _width;
        this.pixels = _pixels;
    }

    /// <summary>
    /// Coordinates outside the bitmap clamp to the nearest edge, so (-3, height+5) reads (0,
    /// height-1); pixels are stored row by row at y*width+x.
    /// </summary>
    public Color getPixelColor(int x, int y) {
        if(x >= width) x = width - 1;
        if(y >= height) y = height - 1;
        if(x < 0) x = 0;
        if(y < 0) y = 0;

        return pixels[y * width + x];
    }
}
