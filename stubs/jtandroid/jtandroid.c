/*
 * Stand-in for the phone's native JPEG library libjtandroid: the entry point that VideoManager
 * imports, over Debian's libturbojpeg. It compresses packed RGB pixels into a buffer of its own
 * that always has room for the frame, then copies the JPEG into the buffer that *out points to
 * (VideoManager allocates it with Marshal.AllocHGlobal, which is malloc here, and frees it),
 * enlarging that buffer with realloc when a frame needs more room, and returns the JPEG's length.
 * libturbojpeg never sees the caller's buffer, so it never frees or replaces it.
 */
#include <malloc.h>
#include <stdlib.h>
#include <string.h>
#include <turbojpeg.h>

static tjhandle compressor = NULL;
static unsigned char *scratch = NULL;
static unsigned long scratchCapacity = 0;

int EncodeTurboJPEG(int quality, int width, int height, const unsigned char *rgb, unsigned char **out)
{
	unsigned long size = tjBufSize(width, height, TJSAMP_420);

	if (compressor == NULL)
		compressor = tjInitCompress();
	if (size > scratchCapacity) {
		tjFree(scratch);
		scratch = tjAlloc((int)size);
		scratchCapacity = size;
	}
	if (tjCompress2(compressor, rgb, width, 0, height, TJPF_RGB, &scratch, &size, TJSAMP_420, quality, TJFLAG_NOREALLOC) != 0)
		return 0;
	if (*out == NULL || malloc_usable_size(*out) < size)
		*out = realloc(*out, size);
	memcpy(*out, scratch, size);
	return (int)size;
}
