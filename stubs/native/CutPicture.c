/* Stand-in for CutPicture.dll, the product's image cutter: it keeps a screen image, cuts the polygon given
   by the x/y points out of it as a 32-bit BMP of the polygon's bounding box (pixels outside the polygon
   white), hands that back in a buffer that Delete frees, or writes it to a file. There is no screen here:
   the screen image is a blank (white) 1920x1080 one. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct {
    int width, height;
    uint32_t *pixels; /* top-down rows, 0x00RRGGBB */
} Image;

static Image screen;

void *GetFullScreenBitmapHandle(void)
{
    if (!screen.pixels) {
        screen.width = 1920;
        screen.height = 1080;
        screen.pixels = malloc((size_t)screen.width * screen.height * sizeof(uint32_t));
        for (int i = 0; i < screen.width * screen.height; i++) screen.pixels[i] = 0xFFFFFF;
    }
    return &screen;
}

/* Even-odd rule: is the centre of pixel (px, py) inside the polygon? */
static int inside(const int *x, const int *y, int n, int px, int py)
{
    double cx = px + 0.5, cy = py + 0.5;
    int in = 0;
    for (int i = 0, j = n - 1; i < n; j = i++) {
        if ((y[i] > cy) != (y[j] > cy) &&
            cx < x[j] + (double)(x[i] - x[j]) * (cy - y[j]) / (y[i] - y[j]))
            in = !in;
    }
    return in;
}

static void put32(unsigned char *p, uint32_t v) { memcpy(p, &v, 4); }
static void put16(unsigned char *p, uint16_t v) { memcpy(p, &v, 2); }

/* The BMP of the cut, or NULL when there is no image or fewer than three points. */
static unsigned char *cut(const int *x, const int *y, int n, const Image *src, int *length)
{
    *length = 0;
    if (!src || !src->pixels || n < 3) return NULL;
    int left = x[0], right = x[0], top = y[0], bottom = y[0];
    for (int i = 1; i < n; i++) {
        if (x[i] < left) left = x[i];
        if (x[i] > right) right = x[i];
        if (y[i] < top) top = y[i];
        if (y[i] > bottom) bottom = y[i];
    }
    if (left < 0) left = 0;
    if (top < 0) top = 0;
    if (right > src->width) right = src->width;
    if (bottom > src->height) bottom = src->height;
    int w = right - left, h = bottom - top;
    if (w <= 0 || h <= 0) return NULL;

    int size = 54 + w * h * 4;
    unsigned char *bmp = calloc(1, (size_t)size);
    bmp[0] = 'B'; bmp[1] = 'M';
    put32(bmp + 2, (uint32_t)size);
    put32(bmp + 10, 54);
    put32(bmp + 14, 40);
    put32(bmp + 18, (uint32_t)w);
    put32(bmp + 22, (uint32_t)h);
    put16(bmp + 26, 1);
    put16(bmp + 28, 32);
    put32(bmp + 34, (uint32_t)(w * h * 4));
    for (int row = 0; row < h; row++) {
        unsigned char *line = bmp + 54 + (size_t)(h - 1 - row) * w * 4; /* BMP rows run bottom-up */
        for (int col = 0; col < w; col++) {
            int px = left + col, py = top + row;
            uint32_t v = inside(x, y, n, px, py) ? src->pixels[py * src->width + px] : 0xFFFFFF;
            put32(line + col * 4, 0xFF000000u | v);
        }
    }
    *length = size;
    return bmp;
}

void *CalcAndGetPictureFunc(const int *x, const int *y, int pointNum, void *srcImg, int *length)
{
    return cut(x, y, pointNum, srcImg, length);
}

void CutPictureFun(const int *x, const int *y, int pointNum, void *srcImg, const char *saveName)
{
    int length;
    unsigned char *bmp = cut(x, y, pointNum, srcImg, &length);
    if (!bmp) return;
    FILE *f = fopen(saveName, "wb");
    if (f) {
        fwrite(bmp, 1, (size_t)length, f);
        fclose(f);
    }
    free(bmp);
}

void Delete(void *resource)
{
    free(resource);
}
