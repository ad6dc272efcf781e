/*
 * Stand-in for the printer vendor's native port library "bxlport.dll" (loaded by
 * CYROVIAPortLib through DllImport; Mono finds it as libbxlport.so beside BelvaTra.exe).
 * Only the exports that the program reaches are here. Every port is a TCP connection to a
 * network printer named "host:port" ("host" alone means port 9100). A reader thread hands each
 * chunk the printer sends to the data-receiver callback, and reports 0 to the power-status
 * callback when the printer closes the connection.
 * The network port list is the '|'-joined entries of the environment variable
 * BELVATRA_PRINTERS; the USB, serial, parallel and Bluetooth lists are always empty.
 */
#include <errno.h>
#include <netdb.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/time.h>
#include <unistd.h>

#define MAX_PORTS 64

typedef void (*data_cb)(const void *buffer, int len);
typedef void (*power_cb)(int status);

typedef struct {
    int used;
    char name[256];
    int fd;
    int closing;
    pthread_t reader;
    pthread_mutex_t write_mutex;
    data_cb on_data;
    power_cb on_power;
} port_t;

static port_t ports[MAX_PORTS];
static pthread_mutex_t table_mutex = PTHREAD_MUTEX_INITIALIZER;

static port_t *get_port(int id)
{
    if (id < 1 || id > MAX_PORTS || !ports[id - 1].used) return NULL;
    return &ports[id - 1];
}

/* UTF-16 (what Mono passes for LPWStr) to ASCII. */
static void from_utf16(const uint16_t *src, char *dest, size_t size)
{
    size_t i = 0;
    for (; src && src[i] && i + 1 < size; i++) dest[i] = (char)src[i];
    dest[i] = 0;
}

static void to_utf16(const char *src, uint16_t *dest)
{
    size_t i = 0;
    for (; src[i]; i++) dest[i] = (uint16_t)(unsigned char)src[i];
    dest[i] = 0;
}

void SetTrace(int traceMode, int binaryMode) { (void)traceMode; (void)binaryMode; }

int CreatePortW(int portType, const uint16_t *portName, int deviceType)
{
    (void)portType; (void)deviceType;
    pthread_mutex_lock(&table_mutex);
    for (int i = 0; i < MAX_PORTS; i++) {
        if (!ports[i].used) {
            memset(&ports[i], 0, sizeof(port_t));
            ports[i].used = 1;
            ports[i].fd = -1;
            from_utf16(portName, ports[i].name, sizeof(ports[i].name));
            pthread_mutex_init(&ports[i].write_mutex, NULL);
            pthread_mutex_unlock(&table_mutex);
            return i + 1;
        }
    }
    pthread_mutex_unlock(&table_mutex);
    return 0;
}

void SetOutputBufferSize(int portId, int size) { (void)portId; (void)size; }
void SetConnectMode(int portId, int mode) { (void)portId; (void)mode; }
void SetUseWriteNullByte(int portId, int use) { (void)portId; (void)use; }
void SetUseReadThread(int portId, int use) { (void)portId; (void)use; }
void SetUseOverlappedIO(int portId, int use) { (void)portId; (void)use; }
void SetNetworkWriteTimeout(int portId, int waitTime, int timeout) { (void)portId; (void)waitTime; (void)timeout; }
void SetWriteLock(int isWriteLock, int portId) { (void)isWriteLock; (void)portId; }
void Clear(int portId, int deviceId) { (void)portId; (void)deviceId; }

static void *reader_main(void *arg)
{
    port_t *p = (port_t *)arg;
    unsigned char buffer[8192];
    for (;;) {
        ssize_t n = recv(p->fd, buffer, sizeof(buffer), 0);
        if (n > 0) {
            data_cb cb = p->on_data;
            if (cb) cb(buffer, (int)n);
            continue;
        }
        if (n < 0 && errno == EINTR) continue;
        if (!p->closing) {
            power_cb cb = p->on_power;
            if (cb) cb(0);
        }
        return NULL;
    }
}

int OpenPort(int portId, int deviceId)
{
    (void)deviceId;
    port_t *p = get_port(portId);
    if (!p) return 0;
    if (p->fd >= 0) return 1;

    char host[256];
    const char *service = "9100";
    snprintf(host, sizeof(host), "%s", p->name);
    char *colon = strrchr(host, ':');
    if (colon) { *colon = 0; service = colon + 1; }

    struct addrinfo hints, *res = NULL;
    memset(&hints, 0, sizeof(hints));
    hints.ai_family = AF_INET;
    hints.ai_socktype = SOCK_STREAM;
    if (getaddrinfo(host, service, &hints, &res) != 0) return 0;
    int fd = socket(res->ai_family, res->ai_socktype, res->ai_protocol);
    if (fd < 0 || connect(fd, res->ai_addr, res->ai_addrlen) != 0) {
        if (fd >= 0) close(fd);
        freeaddrinfo(res);
        return 0;
    }
    freeaddrinfo(res);
    p->fd = fd;
    p->closing = 0;
    if (pthread_create(&p->reader, NULL, reader_main, p) != 0) {
        close(fd);
        p->fd = -1;
        return 0;
    }
    return 1;
}

void ClosePort(int portId, int deviceId)
{
    (void)deviceId;
    port_t *p = get_port(portId);
    if (!p || p->fd < 0) return;
    p->closing = 1;
    shutdown(p->fd, SHUT_RDWR);
    if (!pthread_equal(p->reader, pthread_self())) pthread_join(p->reader, NULL);
    else pthread_detach(p->reader);
    close(p->fd);
    p->fd = -1;
}

int RemovePort(int portId, int deviceId)
{
    port_t *p = get_port(portId);
    if (!p) return 0;
    ClosePort(portId, deviceId);
    pthread_mutex_lock(&table_mutex);
    pthread_mutex_destroy(&p->write_mutex);
    p->used = 0;
    pthread_mutex_unlock(&table_mutex);
    return 1;
}

int Write(const unsigned char *buffer, int len, int portId)
{
    port_t *p = get_port(portId);
    if (!p || p->fd < 0) return 0;
    int sent = 0;
    pthread_mutex_lock(&p->write_mutex);
    while (sent < len) {
        ssize_t n = send(p->fd, buffer + sent, (size_t)(len - sent), MSG_NOSIGNAL);
        if (n < 0 && errno == EINTR) continue;
        if (n <= 0) break;
        sent += (int)n;
    }
    pthread_mutex_unlock(&p->write_mutex);
    return sent;
}

int WriteWithSleep(const unsigned char *buffer, int len, int afterSleep, int portId)
{
    int sent = Write(buffer, len, portId);
    if (afterSleep > 0) usleep((useconds_t)afterSleep * 1000);
    return sent;
}

void SetDataReceiver(int portId, int deviceId, data_cb cb)
{
    (void)deviceId;
    port_t *p = get_port(portId);
    if (p) p->on_data = cb;
}

void SetPowerStatusReceiver(int portId, int deviceId, power_cb cb)
{
    (void)deviceId;
    port_t *p = get_port(portId);
    if (p) p->on_power = cb;
}

int GetNetworkPortListW(uint16_t *list, int findTimeout, int includePort)
{
    (void)findTimeout;
    const char *env = getenv("BELVATRA_PRINTERS");
    char out[4096] = "";
    int count = 0;
    if (env) {
        char copy[4096];
        snprintf(copy, sizeof(copy), "%s", env);
        for (char *save = NULL, *entry = strtok_r(copy, "|", &save); entry; entry = strtok_r(NULL, "|", &save)) {
            char *colon = strrchr(entry, ':');
            if (!includePort && colon) *colon = 0;
            if (strlen(out) + strlen(entry) + 2 >= sizeof(out)) break;
            if (count++) strcat(out, "|");
            strcat(out, entry);
        }
    }
    to_utf16(out, list);
    return count;
}

static int empty_list(uint16_t *list) { list[0] = 0; return 0; }
int GetUsbPortListW(uint16_t *list) { return empty_list(list); }
int GetSerialPortListW(uint16_t *list) { return empty_list(list); }
int GetParallelPortListW(uint16_t *list) { return empty_list(list); }
int GetBluetoothPortListW(uint16_t *list) { return empty_list(list); }
