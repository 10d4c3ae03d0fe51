/* Stand-in for the native network link of NorraNix (Utility_NetworkTestToolDLL): the exports
   CommsLib calls, over real TCP channels. A channel connects without blocking; ChannelWrite queues
   a line, and Update (CommsLib calls it every 500 ms) completes connections, sends the queued
   lines and receives whole lines for ChannelRead; closing a channel first sends what is still queued.
   Built by .ci/run with gcc. */
#include <errno.h>
#include <fcntl.h>
#include <netinet/in.h>
#include <arpa/inet.h>
#include <poll.h>
#include <pthread.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/time.h>
#include <unistd.h>

#define MAX_CHANNELS 64

typedef struct
{
    int fd;
    int connecting;
    int active;
    char *out;          /* queued lines, not sent yet */
    size_t outLen;
    char *in;           /* received bytes, read a line at a time */
    size_t inLen;
} Channel;

static Channel channels[MAX_CHANNELS];
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static Channel *Get(int channel)
{
    return (channel >= 0 && channel < MAX_CHANNELS) ? &channels[channel] : NULL;
}

static int Append(char **buf, size_t *len, const char *data, size_t n)
{
    char *grown = realloc(*buf, *len + n + 1);
    if (grown == NULL)
        return 0;
    memcpy(grown + *len, data, n);
    *len += n;
    grown[*len] = '\0';
    *buf = grown;
    return 1;
}

static void Drop(char *buf, size_t *len, size_t n)
{
    memmove(buf, buf + n, *len - n);
    *len -= n;
}

static int CountLines(const char *buf, size_t len)
{
    int lines = 0;
    for (size_t i = 0; i < len; i++)
        if (buf[i] == '\n')
            lines++;
    return lines;
}

static void SendQueued(Channel *c)
{
    while (c->active && c->outLen > 0)
    {
        ssize_t sent = send(c->fd, c->out, c->outLen, MSG_NOSIGNAL);
        if (sent <= 0)
            break;
        Drop(c->out, &c->outLen, (size_t)sent);
    }
}

static void Close(Channel *c)
{
    if (c->fd > 0)
    {
        /* What is queued goes out first, waiting at most a second for room to send it. */
        struct timeval wait = { 1, 0 };
        fcntl(c->fd, F_SETFL, fcntl(c->fd, F_GETFL, 0) & ~O_NONBLOCK);
        setsockopt(c->fd, SOL_SOCKET, SO_SNDTIMEO, &wait, sizeof(wait));
        SendQueued(c);
        close(c->fd);
    }
    free(c->out);
    free(c->in);
    memset(c, 0, sizeof(*c));
}

int NetToolDLL_Init(void)
{
    pthread_mutex_lock(&lock);
    memset(channels, 0, sizeof(channels));
    pthread_mutex_unlock(&lock);
    return 1;
}

void NetToolDLL_Shutdown(void)
{
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MAX_CHANNELS; i++)
        Close(&channels[i]);
    pthread_mutex_unlock(&lock);
}

int NetToolDLL_OpenChannel(int channel, const char *ip, int port)
{
    Channel *c = Get(channel);
    struct sockaddr_in addr;
    int ok = 0;
    memset(&addr, 0, sizeof(addr));
    addr.sin_family = AF_INET;
    addr.sin_port = htons((unsigned short)port);
    if (c == NULL || ip == NULL || inet_pton(AF_INET, ip, &addr.sin_addr) != 1)
        return 0;
    pthread_mutex_lock(&lock);
    Close(c);
    c->fd = socket(AF_INET, SOCK_STREAM, 0);
    if (c->fd > 0)
    {
        fcntl(c->fd, F_SETFL, fcntl(c->fd, F_GETFL, 0) | O_NONBLOCK);
        if (connect(c->fd, (struct sockaddr *)&addr, sizeof(addr)) == 0)
        {
            c->active = 1;
            ok = 1;
        }
        else if (errno == EINPROGRESS)
        {
            c->connecting = 1;
            ok = 1;
        }
    }
    if (!ok)
        Close(c);
    pthread_mutex_unlock(&lock);
    return ok;
}

int NetToolDLL_CloseChannel(int channel)
{
    Channel *c = Get(channel);
    if (c == NULL)
        return 0;
    pthread_mutex_lock(&lock);
    Close(c);
    pthread_mutex_unlock(&lock);
    return 1;
}

int NetToolDLL_IsChannelActive(int channel)
{
    Channel *c = Get(channel);
    return c != NULL && c->active;
}

void NetToolDLL_Update(void)
{
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MAX_CHANNELS; i++)
    {
        Channel *c = &channels[i];
        if (c->connecting)
        {
            struct pollfd p = { c->fd, POLLOUT, 0 };
            int err = 0;
            socklen_t errLen = sizeof(err);
            if (poll(&p, 1, 0) > 0)
            {
                getsockopt(c->fd, SOL_SOCKET, SO_ERROR, &err, &errLen);
                c->connecting = 0;
                c->active = (err == 0);
            }
        }
        if (!c->active)
            continue;
        SendQueued(c);
        for (;;)
        {
            char data[4096];
            ssize_t got = recv(c->fd, data, sizeof(data), 0);
            if (got > 0)
            {
                Append(&c->in, &c->inLen, data, (size_t)got);
                continue;
            }
            if (got == 0 || (errno != EAGAIN && errno != EWOULDBLOCK))
                c->active = 0;  /* the other end closed; lines already received can still be read */
            break;
        }
    }
    pthread_mutex_unlock(&lock);
}

int NetToolDLL_ChannelWrite(int channel, const char *text)
{
    Channel *c = Get(channel);
    int ok = 0;
    if (c == NULL || text == NULL)
        return 0;
    pthread_mutex_lock(&lock);
    if (c->active)
        ok = Append(&c->out, &c->outLen, text, strlen(text)) && Append(&c->out, &c->outLen, "\n", 1);
    pthread_mutex_unlock(&lock);
    return ok;
}

int NetToolDLL_ChannelRead(int channel, char *outText, int capacity)
{
    Channel *c = Get(channel);
    int ok = 0;
    if (c == NULL || outText == NULL || capacity <= 0)
        return 0;
    pthread_mutex_lock(&lock);
    char *end = c->inLen > 0 ? memchr(c->in, '\n', c->inLen) : NULL;
    if (end != NULL)
    {
        size_t lineLen = (size_t)(end - c->in);
        size_t copy = lineLen;
        if (copy > 0 && c->in[copy - 1] == '\r')
            copy--;
        if (copy > (size_t)capacity - 1)
            copy = (size_t)capacity - 1;
        memcpy(outText, c->in, copy);
        outText[copy] = '\0';
        Drop(c->in, &c->inLen, lineLen + 1);
        ok = 1;
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

int NetToolDLL_GetChannelPendingWrites(int channel)
{
    Channel *c = Get(channel);
    int lines;
    if (c == NULL)
        return 0;
    pthread_mutex_lock(&lock);
    lines = CountLines(c->out, c->outLen);
    pthread_mutex_unlock(&lock);
    return lines;
}

int NetToolDLL_GetChannelPendingReads(int channel)
{
    Channel *c = Get(channel);
    int lines;
    if (c == NULL)
        return 0;
    pthread_mutex_lock(&lock);
    lines = CountLines(c->in, c->inLen);
    pthread_mutex_unlock(&lock);
    return lines;
}

void NetToolDLL_FlushChannelPendingWrites(int channel)
{
    Channel *c = Get(channel);
    if (c == NULL)
        return;
    pthread_mutex_lock(&lock);
    c->outLen = 0;
    pthread_mutex_unlock(&lock);
}

void NetToolDLL_FlushChannelPendingReads(int channel)
{
    Channel *c = Get(channel);
    if (c == NULL)
        return;
    pthread_mutex_lock(&lock);
    c->inLen = 0;
    pthread_mutex_unlock(&lock);
}
