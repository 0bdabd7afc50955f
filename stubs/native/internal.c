/*
 * Stand-in for the game's native plugin, not the plugin itself: the calls that the scripts bind
 * with [DllImport("__Internal")]. The build compiles it to lib__Internal.so.
 */
#include <math.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/utsname.h>

typedef struct { int64_t x, y, z; } LSVector;

typedef struct {
    LSVector rotation;
    uint16_t frameIndex;
    LSVector center, realScale, extents, xAxis, yAxis;
} StKeyFrame;

typedef char *(*StringCallback)(const char *message);

static StringCallback stringCallback;

void RegisterStringCallback(StringCallback callback)
{
    stringCallback = callback;
}

/* Hands text back to managed code through the registered callback. */
static void SendString(const char *text)
{
    if (stringCallback != NULL)
        free(stringCallback(text));
}

typedef struct { double v[3]; } Vec;

static Vec ToVec(const LSVector *v)
{
    Vec r = { { v->x / 10000.0, v->y / 10000.0, v->z / 10000.0 } };
    return r;
}

static double Dot(Vec a, Vec b)
{
    return a.v[0] * b.v[0] + a.v[1] * b.v[1] + a.v[2] * b.v[2];
}

static Vec Cross(Vec a, Vec b)
{
    Vec r = { { a.v[1] * b.v[2] - a.v[2] * b.v[1], a.v[2] * b.v[0] - a.v[0] * b.v[2], a.v[0] * b.v[1] - a.v[1] * b.v[0] } };
    return r;
}

static Vec Unit(Vec a)
{
    double len = sqrt(Dot(a, a));
    Vec r = { { a.v[0] / len, a.v[1] / len, a.v[2] / len } };
    return len > 1e-9 ? r : a;
}

/* Half the length of the box's projection onto axis. */
static double Radius(const Vec axes[3], Vec extents, Vec axis)
{
    return fabs(extents.v[0] * Dot(axes[0], axis)) + fabs(extents.v[1] * Dot(axes[1], axis)) + fabs(extents.v[2] * Dot(axes[2], axis));
}

/* Separating-axis test of two oriented boxes: the 3 face axes of each, then their 9 cross products. */
int Intersects(LSVector *centerSrc, LSVector *xAxisSrc, LSVector *yAxisSrc, LSVector *zAxisSrc, LSVector *extentsSrc,
               LSVector *centerDst, LSVector *xAxisDst, LSVector *yAxisDst, LSVector *zAxisDst, LSVector *extentsDst,
               char **outLog)
{
    Vec a[3] = { Unit(ToVec(xAxisSrc)), Unit(ToVec(yAxisSrc)), Unit(ToVec(zAxisSrc)) };
    Vec b[3] = { Unit(ToVec(xAxisDst)), Unit(ToVec(yAxisDst)), Unit(ToVec(zAxisDst)) };
    Vec ea = ToVec(extentsSrc), eb = ToVec(extentsDst);
    Vec ca = ToVec(centerSrc), cb = ToVec(centerDst);
    Vec t = { { cb.v[0] - ca.v[0], cb.v[1] - ca.v[1], cb.v[2] - ca.v[2] } };
    char line[128];
    int separated = 0;

    for (int i = 0; i < 15 && !separated; i++) {
        Vec axis = i < 3 ? a[i] : i < 6 ? b[i - 3] : Cross(a[(i - 6) / 3], b[(i - 6) % 3]);
        if (Dot(axis, axis) < 1e-12)
            continue; /* parallel edges give no axis */
        axis = Unit(axis);
        if (fabs(Dot(t, axis)) > Radius(a, ea, axis) + Radius(b, eb, axis)) {
            separated = 1;
            if (i < 3)
                snprintf(line, sizeof line, "separated on src axis %d", i);
            else if (i < 6)
                snprintf(line, sizeof line, "separated on dst axis %d", i - 3);
            else
                snprintf(line, sizeof line, "separated on src axis %d x dst axis %d", (i - 6) / 3, (i - 6) % 3);
        }
    }
    if (!separated)
        snprintf(line, sizeof line, "no separating axis");

    if (outLog != NULL) {
        free(*outLog);
        *outLog = strdup(line);
    }
    SendString(line);
    return !separated;
}

/* a + (b - a) * m / d, with m capped at d, as LSVector.Lerp does. */
static LSVector LerpVector(const LSVector *a, const LSVector *b, int m, int d)
{
    if (m > d)
        m = d;
    LSVector r = { a->x + (b->x - a->x) * m / d, a->y + (b->y - a->y) * m / d, a->z + (b->z - a->z) * m / d };
    return r;
}

/* The frame between a and b at frameIndex, as KeyFrame.Lerp computes it. */
StKeyFrame Lerp(uint16_t aFrameIndex, LSVector *aRotation, LSVector *aCenter, LSVector *aRealScale, LSVector *aExtents,
                LSVector *aXAxis, LSVector *aYAxis,
                uint16_t bFrameIndex, LSVector *bRotation, LSVector *bCenter, LSVector *bRealScale, LSVector *bExtents,
                LSVector *bXAxis, LSVector *bYAxis,
                uint16_t frameIndex)
{
    int num = (int)frameIndex - (int)aFrameIndex;
    int num2 = (int)bFrameIndex - (int)aFrameIndex;
    StKeyFrame kf;
    memset(&kf, 0, sizeof kf);
    if (num == 0) {
        kf.rotation = *aRotation;
        kf.center = *aCenter;
        kf.realScale = *aRealScale;
        kf.extents = *aExtents;
        kf.xAxis = *aXAxis;
        kf.yAxis = *aYAxis;
    } else {
        kf.rotation = LerpVector(aRotation, bRotation, num, num2);
        kf.center = LerpVector(aCenter, bCenter, num, num2);
        kf.realScale = LerpVector(aRealScale, bRealScale, num, num2);
        kf.extents = LerpVector(aExtents, bExtents, num, num2);
        kf.xAxis = LerpVector(aXAxis, bXAxis, num, num2);
        kf.yAxis = LerpVector(aYAxis, bYAxis, num, num2);
    }
    kf.frameIndex = frameIndex;
    return kf;
}

void NSLog(const char *message)
{
    fprintf(stderr, "%s\n", message);
}

char *GetDeviceModel(void)
{
    struct utsname name;
    return strdup(uname(&name) == 0 ? name.machine : "unknown");
}

char *GetOSVersion(void)
{
    struct utsname name;
    char version[2 * sizeof name.release + 2];
    if (uname(&name) != 0)
        return strdup("unknown");
    snprintf(version, sizeof version, "%s %s", name.sysname, name.release);
    return strdup(version);
}

/* The locale the environment names, as setlocale would read it. */
char *GetSystemLanguage(void)
{
    const char *names[] = { "LC_ALL", "LC_MESSAGES", "LANG" };
    for (int i = 0; i < 3; i++) {
        const char *value = getenv(names[i]);
        if (value != NULL && value[0] != '\0')
            return strdup(value);
    }
    return strdup("C");
}
