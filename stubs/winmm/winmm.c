/* Stand-in for the waveIn and waveOut calls of Windows' winmm.dll that NAudio's WaveInEvent and
 * WaveOutEvent make, for Mono on Linux (mapped by the dllmap in NAudio.dll.config). There is no sound
 * device behind it: the microphone fills each buffer it is given with silence of the opened
 * format, the speakers take each buffer as it is. Either hands a buffer back as done once the time
 * that it holds has passed, and sets the caller's event (CALLBACK_EVENT, a Mono wait handle) through
 * Mono's embedding API, from the process that loaded this library. Stop and reset hand the
 * buffers back without setting it: NAudio sets it itself after them.
 * Build: gcc -shared -fPIC -o libwinmm.so winmm.c -lpthread */
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

typedef struct __attribute__((packed)) {
    uint16_t tag, channels;
    uint32_t rate, bytes_per_sec;
    uint16_t block_align, bits, extra;
} WAVEFORMATEX;

typedef struct wavehdr {
    char *data;
    uint32_t length, recorded;
    uintptr_t user;
    uint32_t flags, loops;
    struct wavehdr *next;
    uintptr_t reserved;
} WAVEHDR;

enum { WHDR_DONE = 1, WHDR_PREPARED = 2, WHDR_INQUEUE = 0x10 };
enum { NOERROR = 0, INVALHANDLE = 5, NOTSUPPORTED = 8, BADFORMAT = 32, STILLPLAYING = 33, UNPREPARED = 34 };
#define CALLBACK_TYPEMASK 0x70000
#define CALLBACK_EVENT 0x50000

typedef struct {
    int input, running, closing;
    WAVEFORMATEX format;
    void *event;
    WAVEHDR *queue;           /* the buffers given, in order, linked through next */
    struct timespec clock;    /* when the first buffer of the queue started */
    pthread_t thread;
    pthread_mutex_t lock;
    pthread_cond_t wake;
} DEVICE;

void *mono_get_root_domain(void);
void *mono_thread_attach(void *domain);
void mono_thread_detach(void *thread);
void *mono_get_corlib(void);
void *mono_class_from_name(void *image, const char *name_space, const char *name);
void *mono_class_get_method_from_name(void *klass, const char *name, int param_count);
void *mono_runtime_invoke(void *method, void *obj, void **params, void **exc);

static void set_event(void *event)
{
    static void *set;
    void *thread = mono_thread_attach(mono_get_root_domain());
    if (!set)
        set = mono_class_get_method_from_name(mono_class_from_name(mono_get_corlib(), "System.Threading", "NativeEventCalls"), "SetEvent_internal", 1);
    void *args[] = { &event };
    mono_runtime_invoke(set, NULL, args, NULL);
    mono_thread_detach(thread);
}

static struct timespec now(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return t;
}

static struct timespec later(struct timespec t, uint64_t bytes, uint32_t bytes_per_sec)
{
    uint64_t ns = t.tv_nsec + bytes * 1000000000ull / bytes_per_sec;
    t.tv_sec += ns / 1000000000ull;
    t.tv_nsec = ns % 1000000000ull;
    return t;
}

static int before(struct timespec a, struct timespec b)
{
    return a.tv_sec < b.tv_sec || (a.tv_sec == b.tv_sec && a.tv_nsec < b.tv_nsec);
}

static void silence(DEVICE *d, WAVEHDR *h, uint32_t bytes)
{
    memset(h->data, d->format.bits == 8 ? 0x80 : 0, bytes);
    h->recorded = bytes;
}

static void hand_back(DEVICE *d, WAVEHDR *h)
{
    d->queue = h->next;
    h->flags = (h->flags & ~WHDR_INQUEUE) | WHDR_DONE;
}

static void *run(void *arg)
{
    DEVICE *d = arg;
    pthread_mutex_lock(&d->lock);
    while (!d->closing) {
        WAVEHDR *h = d->queue;
        if (!h || !d->running) {
            pthread_cond_wait(&d->wake, &d->lock);
            continue;
        }
        struct timespec end = later(d->clock, h->length, d->format.bytes_per_sec);
        pthread_cond_timedwait(&d->wake, &d->lock, &end);
        if (d->queue != h || !d->running || before(now(), end))
            continue;
        if (d->input)
            silence(d, h, h->length);
        hand_back(d, h);
        d->clock = end;
        /* Under the lock: once reset or close returns, no event is set any more. */
        set_event(d->event);
    }
    pthread_mutex_unlock(&d->lock);
    return NULL;
}

static int open_device(DEVICE **handle, WAVEFORMATEX *format, void *callback, uint32_t flags, int input)
{
    if ((flags & CALLBACK_TYPEMASK) != CALLBACK_EVENT)
        return NOTSUPPORTED;
    if (!format || !format->bytes_per_sec || !format->block_align)
        return BADFORMAT;
    DEVICE *d = calloc(1, sizeof *d);
    d->input = input;
    d->running = !input;
    d->format = *format;
    d->event = callback;
    pthread_condattr_t attr;
    pthread_condattr_init(&attr);
    pthread_condattr_setclock(&attr, CLOCK_MONOTONIC);
    pthread_cond_init(&d->wake, &attr);
    pthread_mutex_init(&d->lock, NULL);
    pthread_create(&d->thread, NULL, run, d);
    *handle = d;
    return NOERROR;
}

static int prepare(DEVICE *d, WAVEHDR *h)
{
    if (!d)
        return INVALHANDLE;
    h->flags |= WHDR_PREPARED;
    return NOERROR;
}

static int unprepare(DEVICE *d, WAVEHDR *h)
{
    if (!d)
        return INVALHANDLE;
    if (h->flags & WHDR_INQUEUE)
        return STILLPLAYING;
    h->flags &= ~WHDR_PREPARED;
    return NOERROR;
}

static int add(DEVICE *d, WAVEHDR *h)
{
    if (!d)
        return INVALHANDLE;
    if (!(h->flags & WHDR_PREPARED))
        return UNPREPARED;
    pthread_mutex_lock(&d->lock);
    h->flags = (h->flags & ~WHDR_DONE) | WHDR_INQUEUE;
    h->recorded = 0;
    h->next = NULL;
    WAVEHDR **last = &d->queue;
    while (*last)
        last = &(*last)->next;
    if (last == &d->queue)
        d->clock = now();
    *last = h;
    pthread_cond_signal(&d->wake);
    pthread_mutex_unlock(&d->lock);
    return NOERROR;
}

/* Every buffer still queued is handed back as done. */
static int reset(DEVICE *d)
{
    if (!d)
        return INVALHANDLE;
    pthread_mutex_lock(&d->lock);
    if (d->input)
        d->running = 0;
    while (d->queue)
        hand_back(d, d->queue);
    pthread_cond_signal(&d->wake);
    pthread_mutex_unlock(&d->lock);
    return NOERROR;
}

static int close_device(DEVICE *d)
{
    if (!d)
        return INVALHANDLE;
    pthread_mutex_lock(&d->lock);
    if (d->queue) {
        pthread_mutex_unlock(&d->lock);
        return STILLPLAYING;
    }
    d->closing = 1;
    pthread_cond_signal(&d->wake);
    pthread_mutex_unlock(&d->lock);
    pthread_join(d->thread, NULL);
    pthread_cond_destroy(&d->wake);
    pthread_mutex_destroy(&d->lock);
    free(d);
    return NOERROR;
}

int waveInOpen(DEVICE **handle, uintptr_t device, WAVEFORMATEX *format, void *callback, void *instance, uint32_t flags)
{
    return open_device(handle, format, callback, flags, 1);
}

int waveInPrepareHeader(DEVICE *d, WAVEHDR *h, int size) { return prepare(d, h); }
int waveInUnprepareHeader(DEVICE *d, WAVEHDR *h, int size) { return unprepare(d, h); }
int waveInAddBuffer(DEVICE *d, WAVEHDR *h, int size) { return add(d, h); }
int waveInReset(DEVICE *d) { return reset(d); }
int waveInClose(DEVICE *d) { return close_device(d); }

int waveInStart(DEVICE *d)
{
    if (!d)
        return INVALHANDLE;
    pthread_mutex_lock(&d->lock);
    d->running = 1;
    d->clock = now();
    pthread_cond_signal(&d->wake);
    pthread_mutex_unlock(&d->lock);
    return NOERROR;
}

/* The buffer being filled is handed back with the silence recorded so far. */
int waveInStop(DEVICE *d)
{
    if (!d)
        return INVALHANDLE;
    pthread_mutex_lock(&d->lock);
    if (d->running && d->queue) {
        struct timespec t = now();
        uint64_t ns = (t.tv_sec - d->clock.tv_sec) * 1000000000ull + t.tv_nsec - d->clock.tv_nsec;
        uint64_t bytes = ns * d->format.bytes_per_sec / 1000000000ull;
        bytes -= bytes % d->format.block_align;
        silence(d, d->queue, bytes < d->queue->length ? bytes : d->queue->length);
        hand_back(d, d->queue);
    }
    d->running = 0;
    pthread_cond_signal(&d->wake);
    pthread_mutex_unlock(&d->lock);
    return NOERROR;
}

int waveOutOpen(DEVICE **handle, uintptr_t device, WAVEFORMATEX *format, void *callback, void *instance, uint32_t flags)
{
    return open_device(handle, format, callback, flags, 0);
}

int waveOutPrepareHeader(DEVICE *d, WAVEHDR *h, int size) { return prepare(d, h); }
int waveOutUnprepareHeader(DEVICE *d, WAVEHDR *h, int size) { return unprepare(d, h); }
int waveOutWrite(DEVICE *d, WAVEHDR *h, int size) { return add(d, h); }
int waveOutReset(DEVICE *d) { return reset(d); }
int waveOutClose(DEVICE *d) { return close_device(d); }
