/* Stand-in for the calls of Windows' msacm32.dll (the Audio Compression Manager) that NAudio's
 * Mp3FileReader makes through its frame decompressor, for Mono on Linux (mapped by the dllmap in
 * NAudio.dll.config): the PCM format suggested for MPEG layer 3, and a stream that decodes MPEG
 * layer 3 to 16-bit PCM of the same rate and channels through Debian's libmpg123. Nothing else is
 * converted. A convert with the start flag (NAudio's reposition) begins a new decode.
 * Build: gcc -shared -fPIC -o libmsacm32.so msacm32.c -lmpg123 */
#include <mpg123.h>
#include <stdint.h>
#include <stdlib.h>

typedef struct __attribute__((packed)) {
    uint16_t tag, channels;
    uint32_t rate, bytes_per_sec;
    uint16_t block_align, bits, extra;
} WAVEFORMATEX;

typedef struct {
    uint32_t size, status;
    uintptr_t user;
    unsigned char *src;
    uint32_t src_length, src_used;
    uintptr_t src_user;
    unsigned char *dst;
    uint32_t dst_length, dst_used;
    uintptr_t dst_user;
} ACMSTREAMHEADER;

typedef struct {
    mpg123_handle *mh;
    WAVEFORMATEX dst;
} STREAM;

enum { NOERROR = 0, ERROR = 1, INVALHANDLE = 5, NOTSUPPORTED = 8, NOTPOSSIBLE = 512, UNPREPARED = 514 };
enum { WAVE_FORMAT_PCM = 1, WAVE_FORMAT_MPEGLAYER3 = 0x55 };
enum { STATUS_DONE = 0x10000, STATUS_PREPARED = 0x20000 };
enum { SIZE_SOURCE = 0, CONVERT_START = 0x10 };

int acmFormatSuggest(void *driver, WAVEFORMATEX *src, WAVEFORMATEX *dst, uint32_t size, uint32_t flags)
{
    if (src->tag != WAVE_FORMAT_MPEGLAYER3 || size < 16)
        return NOTPOSSIBLE;
    dst->tag = WAVE_FORMAT_PCM;
    dst->channels = src->channels;
    dst->rate = src->rate;
    dst->bits = 16;
    dst->block_align = src->channels * 2;
    dst->bytes_per_sec = src->rate * dst->block_align;
    if (size >= sizeof *dst)
        dst->extra = 0;
    return NOERROR;
}

int acmStreamOpen(STREAM **handle, void *driver, WAVEFORMATEX *src, WAVEFORMATEX *dst, void *filter,
                  uintptr_t callback, uintptr_t instance, uint32_t flags)
{
    if (src->tag != WAVE_FORMAT_MPEGLAYER3 || dst->tag != WAVE_FORMAT_PCM || dst->bits != 16 ||
        dst->rate != src->rate || dst->channels != src->channels || src->channels < 1 || src->channels > 2)
        return NOTPOSSIBLE;
    mpg123_init();
    mpg123_handle *mh = mpg123_new(NULL, NULL);
    if (!mh)
        return ERROR;
    /* Every frame gives all its samples, as Windows' decoder does. */
    mpg123_param(mh, MPG123_REMOVE_FLAGS, MPG123_GAPLESS, 0);
    mpg123_param(mh, MPG123_ADD_FLAGS, MPG123_QUIET, 0);
    mpg123_format_none(mh);
    if (mpg123_format(mh, dst->rate, dst->channels == 1 ? MPG123_MONO : MPG123_STEREO, MPG123_ENC_SIGNED_16) != MPG123_OK ||
        mpg123_open_feed(mh) != MPG123_OK) {
        mpg123_delete(mh);
        return NOTPOSSIBLE;
    }
    STREAM *s = malloc(sizeof *s);
    s->mh = mh;
    s->dst = *dst;
    *handle = s;
    return NOERROR;
}

/* The PCM that the given MP3 bytes can give at most: as many of the smallest frames of the
 * stream's sample rate as fit, and one more. */
int acmStreamSize(STREAM *s, uint32_t input, uint32_t *output, uint32_t flags)
{
    if (!s)
        return INVALHANDLE;
    if (flags != SIZE_SOURCE)
        return NOTSUPPORTED;
    int mpeg1 = s->dst.rate >= 32000;
    uint32_t smallest = mpeg1 ? 144 * 32000 / s->dst.rate : 72 * 8000 / s->dst.rate;
    *output = (input / smallest + 1) * (mpeg1 ? 1152 : 576) * s->dst.block_align;
    return NOERROR;
}

int acmStreamPrepareHeader(STREAM *s, ACMSTREAMHEADER *h, uint32_t flags)
{
    if (!s)
        return INVALHANDLE;
    h->status |= STATUS_PREPARED;
    return NOERROR;
}

int acmStreamUnprepareHeader(STREAM *s, ACMSTREAMHEADER *h, uint32_t flags)
{
    if (!s)
        return INVALHANDLE;
    if (!(h->status & STATUS_PREPARED))
        return UNPREPARED;
    h->status &= ~(STATUS_PREPARED | STATUS_DONE);
    return NOERROR;
}

/* Takes all the source bytes; gives as much PCM as is decoded and fits. */
int acmStreamConvert(STREAM *s, ACMSTREAMHEADER *h, uint32_t flags)
{
    if (!s)
        return INVALHANDLE;
    if (!(h->status & STATUS_PREPARED))
        return UNPREPARED;
    if (flags & CONVERT_START) {
        mpg123_close(s->mh);
        mpg123_open_feed(s->mh);
    }
    size_t done;
    int r = mpg123_decode(s->mh, h->src, h->src_length, h->dst, h->dst_length, &done);
    size_t total = done;
    while ((r == MPG123_OK || r == MPG123_NEW_FORMAT) && total < h->dst_length) {
        r = mpg123_decode(s->mh, NULL, 0, h->dst + total, h->dst_length - total, &done);
        total += done;
    }
    if (r != MPG123_OK && r != MPG123_NEW_FORMAT && r != MPG123_NEED_MORE)
        return ERROR;
    h->src_used = h->src_length;
    h->dst_used = total;
    h->status |= STATUS_DONE;
    return NOERROR;
}

int acmStreamClose(STREAM *s, uint32_t flags)
{
    if (!s)
        return INVALHANDLE;
    mpg123_delete(s->mh);
    free(s);
    return NOERROR;
}
