// Replacement for Windows' Winmm.dll (not served on Linux): timeSetEvent and timeKillEvent as
// MultimediaTimer calls them, so that it runs unchanged in the tests. Built on the machine into the
// test output as libWinmm.dll.so (.NET's DllImport of "Winmm.dll" probes that name on Linux).
// As in Windows, one thread runs every event's callback: periodic events keep firing every
// uDelay ms, one-shot events fire once after uDelay ms.
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <time.h>

#define TIME_PERIODIC 1
#define TIMERR_NOERROR 0
#define MMSYSERR_INVALPARAM 11

typedef void (*LPTIMECALLBACK)(unsigned int uTimerID, unsigned int uMsg, uintptr_t dwUser,
                               uintptr_t dw1, uintptr_t dw2);

struct event
{
    unsigned int id;
    unsigned int delay;
    int periodic;
    struct timespec due;
    LPTIMECALLBACK callback;
    uintptr_t user;
    struct event *next;
};

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t changed;
static pthread_once_t once = PTHREAD_ONCE_INIT;
static struct event *events;
static unsigned int last_id;

static void add_ms(struct timespec *t, unsigned int ms)
{
    t->tv_sec += ms / 1000;
    t->tv_nsec += (long)(ms % 1000) * 1000000L;
    if (t->tv_nsec >= 1000000000L)
    {
        t->tv_sec++;
        t->tv_nsec -= 1000000000L;
    }
}

static int earlier(const struct timespec *a, const struct timespec *b)
{
    return a->tv_sec < b->tv_sec || (a->tv_sec == b->tv_sec && a->tv_nsec < b->tv_nsec);
}

static void *run(void *unused)
{
    (void)unused;
    pthread_mutex_lock(&lock);
    for (;;)
    {
        struct event *first = events;
        for (struct event *e = events; e; e = e->next)
            if (earlier(&e->due, &first->due)) first = e;
        if (!first)
        {
            pthread_cond_wait(&changed, &lock);
            continue;
        }
        struct timespec now;
        clock_gettime(CLOCK_MONOTONIC, &now);
        if (earlier(&now, &first->due))
        {
            pthread_cond_timedwait(&changed, &lock, &first->due);
            continue;
        }
        unsigned int id = first->id;
        LPTIMECALLBACK callback = first->callback;
        uintptr_t user = first->user;
        if (first->periodic)
        {
            add_ms(&first->due, first->delay);
        }
        else
        {
            struct event **p = &events;
            while (*p != first) p = &(*p)->next;
            *p = first->next;
            free(first);
        }
        // The callback runs unlocked, so it may set or kill events itself (MultimediaTimer re-arms
        // from inside its callback).
        pthread_mutex_unlock(&lock);
        callback(id, 0, user, 0, 0);
        pthread_mutex_lock(&lock);
    }
    return NULL;
}

static void start(void)
{
    pthread_condattr_t attr;
    pthread_condattr_init(&attr);
    pthread_condattr_setclock(&attr, CLOCK_MONOTONIC);
    pthread_cond_init(&changed, &attr);
    pthread_attr_t thread_attr;
    pthread_attr_init(&thread_attr);
    pthread_attr_setdetachstate(&thread_attr, PTHREAD_CREATE_DETACHED);
    pthread_t thread;
    pthread_create(&thread, &thread_attr, run, NULL);
}

unsigned int timeSetEvent(unsigned int uDelay, unsigned int uResolution, LPTIMECALLBACK lpTimeProc,
                          uintptr_t dwUser, unsigned int fuEvent)
{
    (void)uResolution;
    pthread_once(&once, start);
    struct event *e = malloc(sizeof *e);
    if (!e) return 0;
    e->delay = uDelay;
    e->periodic = (fuEvent & TIME_PERIODIC) != 0;
    e->callback = lpTimeProc;
    e->user = dwUser;
    clock_gettime(CLOCK_MONOTONIC, &e->due);
    add_ms(&e->due, uDelay);
    pthread_mutex_lock(&lock);
    if (++last_id == 0) last_id = 1;
    unsigned int id = e->id = last_id;
    e->next = events;
    events = e;
    pthread_cond_signal(&changed);
    pthread_mutex_unlock(&lock);
    return id;
}

unsigned int timeKillEvent(unsigned int uTimerID)
{
    pthread_mutex_lock(&lock);
    for (struct event **p = &events; *p; p = &(*p)->next)
    {
        if ((*p)->id == uTimerID)
        {
            struct event *e = *p;
            *p = e->next;
            free(e);
            pthread_mutex_unlock(&lock);
            return TIMERR_NOERROR;
        }
    }
    pthread_mutex_unlock(&lock);
    return MMSYSERR_INVALPARAM;
}
