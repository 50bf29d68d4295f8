/* Stand-in for coredll.dll of Windows CE, the calls the USB plug-in (018) makes: the device manager's search by
   class GUID (FindFirstDevice/FindNextDevice/FindClose), device notifications (message queue calls) and the
   stream driver of the USB controllers (CreateFile, ReadFile, WriteFile, DeviceIoControl, CloseHandle).
   The controllers are not had here. Each device listed in the environment variable USBPCD_DEVICES
   ("<serial number>=<host>:<udp port>:<station>", several separated by ';') is a controller reached over
   Ether-S-Bus: a USB frame has the same framing (header, attribute, station, telegram, CRC), so a frame written
   goes to the controller as a datagram, and its answer is what the next read returns (none within the port's
   timeout: 0 bytes). A frame to the broadcast station 255 goes to the device's own station, as on a USB link only
   the one controller hears it. Devices are named PCD1: PCD2: ... in the order listed; none comes or goes while
   running, so no notification is ever queued. */
#include <arpa/inet.h>
#include <errno.h>
#include <netinet/in.h>
#include <poll.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <time.h>
#include <unistd.h>

#define MAX_DEVICES 8
#define INVALID_HANDLE ((void *)(intptr_t)-1)
#define DeviceSearchByGuid 3
#define WAIT_TIMEOUT 258
#define IOCTL_USB_PCD_SET_TIMEOUT 23531
#define IOCTL_USB_PCD_GET_TIMEOUT 23532
#define IOCTL_USB_PCD_GET_SERIAL 23535

typedef uint16_t WCHAR;

typedef struct {
    uint32_t dwSize;
    void *hDevice;
    void *hParentDevice;
    WCHAR szLegacyName[6];
    WCHAR szDeviceKey[260];
    WCHAR szDeviceName[260];
    WCHAR szBusName[260];
} DEVMGR_DEVICE_INFORMATION;

/* the USB controllers' device class {4EFFAAAA-8700-4DE1-8230-DA657183A9ED}, as the plug-in searches it */
static const uint8_t pcdClass[16] = { 0xAA, 0xAA, 0xFF, 0x4E, 0x00, 0x87, 0xE1, 0x4D,
                                      0x82, 0x30, 0xDA, 0x65, 0x71, 0x83, 0xA9, 0xED };

struct device {
    char serial[64];
    struct sockaddr_in pcd;
    int station;
    int fd;             /* -1 while closed */
    uint32_t timeout;   /* ms */
};

static struct device devices[MAX_DEVICES];
static int ndevices;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

/* Reads USBPCD_DEVICES again, unless a device is open. */
static void loadDevices(void)
{
    for (int i = 0; i < ndevices; i++)
        if (devices[i].fd >= 0) return;
    ndevices = 0;
    const char *env = getenv("USBPCD_DEVICES");
    if (!env) return;
    char *list = strdup(env), *save = NULL;
    for (char *entry = strtok_r(list, ";", &save); entry && ndevices < MAX_DEVICES; entry = strtok_r(NULL, ";", &save)) {
        char serial[64], host[64];
        int port, station;
        if (sscanf(entry, " %63[^=]=%63[^:]:%d:%d", serial, host, &port, &station) != 4) continue;
        struct device *d = &devices[ndevices];
        memset(d, 0, sizeof *d);
        strcpy(d->serial, serial);
        d->pcd.sin_family = AF_INET;
        d->pcd.sin_port = htons(port);
        if (inet_pton(AF_INET, host, &d->pcd.sin_addr) != 1) continue;
        d->station = station;
        d->fd = -1;
        d->timeout = 500;
        ndevices++;
    }
    free(list);
}

static void setName(WCHAR *dst, const char *src)
{
    while ((*dst++ = (unsigned char)*src++)) ;
}

static void describe(int i, DEVMGR_DEVICE_INFORMATION *di)
{
    char name[32];
    memset(di->szLegacyName, 0, sizeof di->szLegacyName + sizeof di->szDeviceKey + sizeof di->szDeviceName + sizeof di->szBusName);
    di->hDevice = (void *)(intptr_t)(i + 1);
    di->hParentDevice = NULL;
    snprintf(name, sizeof name, "PCD%d:", i + 1);
    setName(di->szLegacyName, name);
    snprintf(name, sizeof name, "$device\\PCD%d", i + 1);
    setName(di->szDeviceName, name);
    setName(di->szBusName, "USB");
}

/* ---- device manager: a search handle holds the index of the next device ---- */

void *FindFirstDevice(int searchType, const void *searchParam, DEVMGR_DEVICE_INFORMATION *di)
{
    pthread_mutex_lock(&lock);
    loadDevices();
    int n = ndevices;
    pthread_mutex_unlock(&lock);
    if (searchType != DeviceSearchByGuid || memcmp(searchParam, pcdClass, 16) != 0 || n == 0) {
        errno = ENOENT;
        return INVALID_HANDLE;
    }
    describe(0, di);
    int *next = malloc(sizeof *next);
    *next = 1;
    return next;
}

int FindNextDevice(void *handle, DEVMGR_DEVICE_INFORMATION *di)
{
    int *next = handle;
    if (*next >= ndevices) {
        errno = ENOENT;
        return 0;
    }
    describe((*next)++, di);
    return 1;
}

int FindClose(void *handle)
{
    free(handle);
    return 1;
}

/* ---- device notifications: the queue stays empty ---- */

void *CreateMsgQueue(const void *name, const void *options) { return (void *)(intptr_t)0x1000; }

int CloseMsgQueue(void *queue) { return 1; }

int ReadMsgQueue(void *queue, void *buffer, uint32_t size, uint32_t *read, uint32_t timeout, uint32_t *flags)
{
    *read = 0;
    errno = ETIMEDOUT;
    return 0;
}

void *RequestDeviceNotifications(const void *guid, void *queue, int all) { return (void *)(intptr_t)0x2000; }

int StopDeviceNotifications(void *handle) { return 1; }

uint32_t WaitForSingleObject(void *handle, uint32_t ms)
{
    struct timespec t = { ms / 1000, (long)(ms % 1000) * 1000000 };
    nanosleep(&t, NULL);
    return WAIT_TIMEOUT;
}

/* ---- stream driver: a device handle is its index + 1 ---- */

static struct device *deviceOf(void *handle)
{
    intptr_t i = (intptr_t)handle - 1;
    if (i < 0 || i >= ndevices || devices[i].fd < 0) {
        errno = EBADF;
        return NULL;
    }
    return &devices[i];
}

/* Opens a device by its legacy name, exclusively: a device that is open already refuses. */
void *CreateFile(const WCHAR *name, uint32_t access, uint32_t share, void *sa, uint32_t disposition, uint32_t flags,
                 void *templ)
{
    char wanted[32], legacy[32];
    int n = 0;
    while (name[n] && n < 31) { wanted[n] = (char)name[n]; n++; }
    wanted[n] = 0;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < ndevices; i++) {
        snprintf(legacy, sizeof legacy, "PCD%d:", i + 1);
        if (strcmp(wanted, legacy) != 0) continue;
        if (devices[i].fd >= 0) {
            pthread_mutex_unlock(&lock);
            errno = EBUSY;
            return INVALID_HANDLE;
        }
        devices[i].fd = socket(AF_INET, SOCK_DGRAM, 0);
        pthread_mutex_unlock(&lock);
        return devices[i].fd < 0 ? INVALID_HANDLE : (void *)(intptr_t)(i + 1);
    }
    pthread_mutex_unlock(&lock);
    errno = ENOENT;
    return INVALID_HANDLE;
}

int CloseHandle(void *handle)
{
    struct device *d = deviceOf(handle);
    if (!d) return 0;
    close(d->fd);
    d->fd = -1;
    return 1;
}

static uint16_t crc16(const uint8_t *p, size_t n)
{
    uint16_t crc = 0;
    while (n--) {
        crc ^= (uint16_t)(*p++ << 8);
        for (int i = 0; i < 8; i++) crc = crc & 0x8000 ? (uint16_t)(crc << 1 ^ 0x1021) : (uint16_t)(crc << 1);
    }
    return crc;
}

int WriteFile(void *handle, const uint8_t *buffer, uint32_t count, uint32_t *written, void *overlapped)
{
    struct device *d = deviceOf(handle);
    uint8_t frame[2048], stale[2048];
    if (!d || count > sizeof frame) return 0;
    memcpy(frame, buffer, count);
    if (count >= 12 && frame[9] == 0xFF) {
        frame[9] = (uint8_t)d->station;
        uint16_t crc = crc16(frame, count - 2);
        frame[count - 2] = crc >> 8;
        frame[count - 1] = crc & 0xFF;
    }
    while (recv(d->fd, stale, sizeof stale, MSG_DONTWAIT) > 0) ;  /* an answer that came too late */
    if (sendto(d->fd, frame, count, 0, (struct sockaddr *)&d->pcd, sizeof d->pcd) != (ssize_t)count) return 0;
    *written = count;
    return 1;
}

int ReadFile(void *handle, uint8_t *buffer, uint32_t count, uint32_t *read, void *overlapped)
{
    struct device *d = deviceOf(handle);
    if (!d) return 0;
    *read = 0;
    struct pollfd p = { d->fd, POLLIN, 0 };
    while (poll(&p, 1, (int)d->timeout) > 0) {
        struct sockaddr_in from;
        socklen_t len = sizeof from;
        ssize_t n = recvfrom(d->fd, buffer, count, 0, (struct sockaddr *)&from, &len);
        if (n < 0) return 0;
        if (from.sin_addr.s_addr == d->pcd.sin_addr.s_addr && from.sin_port == d->pcd.sin_port) {
            *read = (uint32_t)n;
            break;
        }
    }
    return 1;
}

int DeviceIoControl(void *handle, uint32_t code, void *in, uint32_t inSize, void *out, uint32_t outSize,
                    uint32_t *returned, void *overlapped)
{
    struct device *d = deviceOf(handle);
    if (!d) return 0;
    *returned = 0;
    switch (code) {
    case IOCTL_USB_PCD_SET_TIMEOUT:
        if (inSize < 4) break;
        memcpy(&d->timeout, in, 4);
        return 1;
    case IOCTL_USB_PCD_GET_TIMEOUT:
        if (outSize < 4) break;
        memcpy(out, &d->timeout, 4);
        *returned = 4;
        return 1;
    case IOCTL_USB_PCD_GET_SERIAL:
        if (outSize <= strlen(d->serial)) break;
        strcpy(out, d->serial);
        *returned = strlen(d->serial) + 1;
        return 1;
    }
    errno = EINVAL;
    return 0;
}
