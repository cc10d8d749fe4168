/*
 * Stand-in for the Windows calls (kernel32) and the USB mass-storage device behind them.
 * The device is an image file named by the environment variable UMS_DEVICE: region lun
 * starts at lun * 1 MiB (0: identity, product id at byte 16; 1: firmware; 2: database).
 * Built with gcc into libkernel32.so and reached through LD_PRELOAD and LD_LIBRARY_PATH.
 */
#include <fcntl.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define IOCTL_SCSI_PASS_THROUGH_DIRECT 0x4D014
#define MAX_HANDLES 64

static int handles[MAX_HANDLES];
static int handle_count;

intptr_t CreateFile(const char *path, uint32_t access, uint32_t share, uint32_t security,
                    uint32_t disposition, uint32_t flags, int template_file)
{
    const char *image = getenv("UMS_DEVICE");
    int fd = image ? open(image, O_RDWR) : -1;
    if (fd >= 0 && handle_count < MAX_HANDLES)
        handles[handle_count++] = fd;
    return fd;
}

int CloseHandle(intptr_t handle)
{
    for (int i = 0; i < handle_count; i++) {
        if (handles[i] == handle) {
            handles[i] = handles[--handle_count];
            return close((int)handle) == 0;
        }
    }
    return 0;
}

/* The marshalled pass-through block, 64-bit layout. */
int DeviceIoControl(intptr_t handle, uint32_t code, void *in, uint32_t in_size, void *out,
                    uint32_t out_size, uint32_t *bytes_returned, void *overlapped)
{
    if (code != IOCTL_SCSI_PASS_THROUGH_DIRECT)
        return 1;
    if (in_size < 52 || out_size < in_size)
        return 0;
    const uint8_t *block = in;
    uint32_t length;
    uint8_t *data;
    memcpy(&length, block + 12, sizeof length);
    memcpy(&data, block + 24, sizeof data);
    const uint8_t *cdb = block + 36;
    off_t offset = (off_t)cdb[1] * (1 << 20)
        + (off_t)(((uint32_t)cdb[2] << 24) | (cdb[3] << 16) | (cdb[4] << 8) | cdb[5]) * 512;
    ssize_t done;
    if (cdb[0] == 0xF0) {
        memset(data, 0, length);
        done = pread((int)handle, data, length, offset);
    } else if (cdb[0] == 0xF1) {
        done = pwrite((int)handle, data, length, offset);
        if (done != (ssize_t)length)
            return 0;
    } else {
        return 0;
    }
    if (done < 0)
        return 0;
    memcpy(out, in, in_size);
    if (bytes_returned)
        *bytes_returned = in_size;
    return 1;
}
