/*
 * Stand-in for Windows' gdi32.dll under Mono: the one call that the Tester makes, BitBlt, which
 * copies the graph window into a bitmap (FormGraphics.createFormGraphicsBitmap).
 *
 * Under Mono, Graphics.GetHdc() hands back libgdiplus' graphics object itself, whose first fields
 * are an int and the cairo context that it draws with. The copy paints the source context's
 * target surface onto the destination context at the offset. Only the source copy operation is
 * made, the one the Tester asks for. Built into libgdi32.so beside Tester.exe, which maps
 * gdi32.dll to it (App.config).
 */
typedef struct _cairo cairo_t;
typedef struct _cairo_surface cairo_surface_t;

extern cairo_surface_t *cairo_get_target(cairo_t *cr);
extern void cairo_surface_flush(cairo_surface_t *surface);
extern void cairo_save(cairo_t *cr);
extern void cairo_restore(cairo_t *cr);
extern void cairo_set_operator(cairo_t *cr, int op);
extern void cairo_set_source_surface(cairo_t *cr, cairo_surface_t *surface, double x, double y);
extern void cairo_rectangle(cairo_t *cr, double x, double y, double width, double height);
extern void cairo_fill(cairo_t *cr);

#define CAIRO_OPERATOR_SOURCE 1

typedef struct
{
    int backend;
    cairo_t *ct;
} gdiplus_graphics;

int BitBlt(void *hdcDest, int xDest, int yDest, int width, int height,
           void *hdcSrc, int xSrc, int ySrc, int rop)
{
    cairo_t *dest = ((gdiplus_graphics *)hdcDest)->ct;
    cairo_surface_t *source = cairo_get_target(((gdiplus_graphics *)hdcSrc)->ct);

    (void)rop;
    cairo_surface_flush(source);
    cairo_save(dest);
    cairo_set_operator(dest, CAIRO_OPERATOR_SOURCE);
    cairo_set_source_surface(dest, source, xDest - xSrc, yDest - ySrc);
    cairo_rectangle(dest, xDest, yDest, width, height);
    cairo_fill(dest);
    cairo_restore(dest);
    cairo_surface_flush(cairo_get_target(dest));
    return 1;
}
