/*
 * Stand-in for the phone's native audio codec library libopandroid: the entry points that
 * AudioManager imports, over Debian's libopus. Mono frames of OPUS_FRAME_SIZE samples (60 ms at
 * 48 kHz, the nearest rate Opus takes to the app's 44.1 kHz) into at most OPUS_MAX_BYTES bytes.
 */
#include <opus/opus.h>

#define OPUS_RATE 48000
#define OPUS_FRAME_SIZE 2880
#define OPUS_MAX_BYTES 4000

OpusEncoder *CreateOpusEncoder(void)
{
	int error;
	return opus_encoder_create(OPUS_RATE, 1, OPUS_APPLICATION_VOIP, &error);
}

void DestroyOpusEncoder(OpusEncoder *encoder)
{
	opus_encoder_destroy(encoder);
}

OpusDecoder *CreateOpusDecoder(void)
{
	int error;
	return opus_decoder_create(OPUS_RATE, 1, &error);
}

void DestroyOpusDecoder(OpusDecoder *decoder)
{
	opus_decoder_destroy(decoder);
}

/* Encodes one frame of samples; returns the number of bytes written, or a negative error. */
int EncodeAudio(OpusEncoder *encoder, const float *samples, unsigned char *bytes)
{
	return opus_encode_float(encoder, samples, OPUS_FRAME_SIZE, bytes, OPUS_MAX_BYTES);
}

/* Decodes one packet into one frame of samples; returns the samples decoded, or a negative error. */
int DecodeAudio(OpusDecoder *decoder, const unsigned char *bytes, int length, float *samples)
{
	return opus_decode_float(decoder, bytes, length, samples, OPUS_FRAME_SIZE, 0);
}
