/* Stand-in for the Windows task dialog (comctl32's TaskDialog and TaskDialogIndirect, user32's
 * PostMessage and SendMessage) so that SystemDialogs runs on Linux. It is not a rebuilt
 * common-controls library: the dialog is printed as text to standard output, and the user is
 * whoever writes to standard input, or to the file named by TASKDIALOG_INPUT, one action a line:
 *   <number>   press the button with that ID, if it is shown and enabled, or select the radio
 *              button with that ID
 *   check      toggle the verification box
 *   help       press F1
 *   link URL   click the hyperlink whose target is URL (only with hyperlinks enabled)
 * At the end of input a dialog with no timer closes with IDCANCEL; one with the timer runs on.
 * Built into libComctl32.so and libUser32.so by win32.targets. */
#include <fcntl.h>
#include <iconv.h>
#include <poll.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

typedef uint16_t WCHAR;
typedef int32_t HRESULT;
typedef HRESULT (*CALLBACK)(void *hwnd, uint32_t notification, intptr_t wParam, intptr_t lParam, intptr_t refData);

#define S_OK 0
#define S_FALSE 1
#define E_INVALIDARG ((HRESULT)0x80070057)
#define IDCANCEL 2
#define TIMER_MS 200

enum { TDF_ENABLE_HYPERLINKS = 0x1, TDF_USE_HICON_MAIN = 0x2,
       TDF_EXPAND_FOOTER_AREA = 0x40, TDF_EXPANDED_BY_DEFAULT = 0x80, TDF_VERIFICATION_FLAG_CHECKED = 0x100,
       TDF_SHOW_PROGRESS_BAR = 0x200, TDF_SHOW_MARQUEE_PROGRESS_BAR = 0x400, TDF_CALLBACK_TIMER = 0x800 };
enum { TDN_CREATED = 0, TDN_NAVIGATED = 1, TDN_BUTTON_CLICKED = 2, TDN_HYPERLINK_CLICKED = 3, TDN_TIMER = 4,
       TDN_DESTROYED = 5, TDN_DIALOG_CONSTRUCTED = 7, TDN_HELP = 9 };
enum { TDM_NAVIGATE_PAGE = 0x400 + 101, TDM_CLICK_BUTTON = 0x400 + 102, TDM_SET_MARQUEE_PROGRESS_BAR = 0x400 + 103,
       TDM_SET_PROGRESS_BAR_RANGE = 0x400 + 105, TDM_SET_PROGRESS_BAR_POS = 0x400 + 106,
       TDM_SET_PROGRESS_BAR_MARQUEE = 0x400 + 107, TDM_SET_ELEMENT_TEXT = 0x400 + 108, TDM_ENABLE_BUTTON = 0x400 + 111 };

#pragma pack(push, 1)
typedef struct { int32_t nButtonID; const WCHAR *pszButtonText; } TASKDIALOG_BUTTON;
typedef struct {
    uint32_t cbSize;
    void *hwndParent, *hInstance;
    int32_t dwFlags, dwCommonButtons;
    const WCHAR *pszWindowTitle;
    intptr_t hMainIcon;
    const WCHAR *pszMainInstruction, *pszContent;
    int32_t cButtons;
    const TASKDIALOG_BUTTON *pButtons;
    int32_t nDefaultButton, cRadioButtons;
    const TASKDIALOG_BUTTON *pRadioButtons;
    int32_t nDefaultRadioButton;
    const WCHAR *pszVerificationText, *pszExpandedInformation, *pszExpandedControlText, *pszCollapsedControlText;
    intptr_t hFooterIcon;
    const WCHAR *pszFooter;
    CALLBACK pfCallback;
    intptr_t lpCallbackData;
    uint32_t cxWidth;
} TASKDIALOGCONFIG;
#pragma pack(pop)

typedef struct { int id, enabled; char *text; } BUTTON;
typedef struct { uint32_t msg; intptr_t wParam, lParam; char *text; } MESSAGE;
typedef struct { int fd, eof; size_t len; char buf[4096]; } INPUT;

/* One open dialog; the hwnd handed to the callback points at it. */
typedef struct {
    pthread_mutex_t lock;
    MESSAGE *queue;
    size_t head, count, capacity;
    int flags, result, radio, checked, default_button, range_min, range_max, pos, marquee, marquee_on, marquee_speed;
    intptr_t icon, footer_icon;
    char *title, *instruction, *content, *expanded, *expanded_label, *collapsed_label, *verification, *footer;
    BUTTON *buttons, *radios;
    int nbuttons, nradios;
    CALLBACK callback;
    intptr_t ref;
} DIALOG;

static const struct { int flag, id; const char *name; } common_buttons[] = {
    { 0x1, 1, "OK" }, { 0x2, 6, "Yes" }, { 0x4, 7, "No" }, { 0x8, 2, "Cancel" }, { 0x10, 4, "Retry" }, { 0x20, 8, "Close" } };

static INPUT standard_input = { 0 };

/* Converts a zero-terminated string with iconv; the result is zero-terminated and malloc'd. */
static void *convert(const char *to, const char *from, const void *text, size_t bytes)
{
    size_t room = 2 * bytes + 4;
    char *in = (char *)text, *out = calloc(room, 1), *at = out;
    iconv_t cd = iconv_open(to, from);
    iconv(cd, &in, &bytes, &at, &room);
    iconv_close(cd);
    return out;
}

static char *utf8(const WCHAR *text)
{
    size_t n = 0;
    if (!text)
        return NULL;
    while (text[n])
        n++;
    return convert("UTF-8", "UTF-16LE", text, 2 * n);
}

static long now_ms(void)
{
    struct timespec t;
    clock_gettime(CLOCK_MONOTONIC, &t);
    return t.tv_sec * 1000L + t.tv_nsec / 1000000;
}

static BUTTON *find(BUTTON *buttons, int n, int id)
{
    for (int i = 0; i < n; i++)
        if (buttons[i].id == id)
            return &buttons[i];
    return NULL;
}

static void add(BUTTON **buttons, int *n, int id, char *text)
{
    *buttons = realloc(*buttons, (*n + 1) * sizeof **buttons);
    (*buttons)[(*n)++] = (BUTTON){ id, 1, text };
}

static void clear_page(DIALOG *d)
{
    char **texts[] = { &d->title, &d->instruction, &d->content, &d->expanded, &d->expanded_label,
                       &d->collapsed_label, &d->verification, &d->footer };
    for (size_t i = 0; i < sizeof texts / sizeof *texts; i++)
        free(*texts[i]), *texts[i] = NULL;
    for (int i = 0; i < d->nbuttons; i++)
        free(d->buttons[i].text);
    for (int i = 0; i < d->nradios; i++)
        free(d->radios[i].text);
    free(d->buttons), free(d->radios);
    d->buttons = d->radios = NULL;
    d->nbuttons = d->nradios = 0;
}

/* Custom buttons first, then the common ones; OK when the page has no button at all. */
static void add_common_buttons(DIALOG *d, int flags)
{
    if (!flags && !d->nbuttons)
        flags = 0x1;
    for (size_t i = 0; i < sizeof common_buttons / sizeof *common_buttons; i++)
        if (flags & common_buttons[i].flag)
            add(&d->buttons, &d->nbuttons, common_buttons[i].id, strdup(common_buttons[i].name));
}

static void load(DIALOG *d, const TASKDIALOGCONFIG *c)
{
    clear_page(d);
    d->flags = c->dwFlags;
    d->title = utf8(c->pszWindowTitle);
    d->icon = c->hMainIcon;
    d->instruction = utf8(c->pszMainInstruction);
    d->content = utf8(c->pszContent);
    for (int i = 0; i < c->cButtons; i++)
        add(&d->buttons, &d->nbuttons, c->pButtons[i].nButtonID, utf8(c->pButtons[i].pszButtonText));
    add_common_buttons(d, c->dwCommonButtons);
    d->default_button = c->nDefaultButton;
    for (int i = 0; i < c->cRadioButtons; i++)
        add(&d->radios, &d->nradios, c->pRadioButtons[i].nButtonID, utf8(c->pRadioButtons[i].pszButtonText));
    d->radio = find(d->radios, d->nradios, c->nDefaultRadioButton) ? c->nDefaultRadioButton
             : d->nradios ? d->radios[0].id : 0;
    d->verification = utf8(c->pszVerificationText);
    d->checked = !!(c->dwFlags & TDF_VERIFICATION_FLAG_CHECKED);
    d->expanded = utf8(c->pszExpandedInformation);
    d->expanded_label = utf8(c->pszExpandedControlText);
    d->collapsed_label = utf8(c->pszCollapsedControlText);
    d->footer_icon = c->hFooterIcon;
    d->footer = utf8(c->pszFooter);
    d->range_min = 0, d->range_max = 100, d->pos = 0;
    d->marquee = !!(c->dwFlags & TDF_SHOW_MARQUEE_PROGRESS_BAR), d->marquee_on = 0;
    d->callback = c->pfCallback;
    d->ref = c->lpCallbackData;
}

static void print_expanded(DIALOG *d)
{
    if (!d->expanded)
        return;
    if (d->flags & TDF_EXPANDED_BY_DEFAULT)
        printf("[-] %s\n%s\n", d->expanded_label ? d->expanded_label : "", d->expanded);
    else
        printf("[+] %s\n", d->collapsed_label ? d->collapsed_label : "");
}

static void print_dialog(DIALOG *d)
{
    printf("=== %s\n", d->title ? d->title : "");
    if (d->icon)
        printf("icon: %ld%s\n", (long)d->icon, d->flags & TDF_USE_HICON_MAIN ? " (handle)" : "");
    if (d->instruction)
        printf("%s\n", d->instruction);
    if (d->content)
        printf("%s\n", d->content);
    if (!(d->flags & TDF_EXPAND_FOOTER_AREA))
        print_expanded(d);
    for (int i = 0; i < d->nradios; i++)
        printf("(%c) [%d] %s\n", d->radios[i].id == d->radio ? '*' : ' ', d->radios[i].id, d->radios[i].text);
    if (d->flags & (TDF_SHOW_PROGRESS_BAR | TDF_SHOW_MARQUEE_PROGRESS_BAR)) {
        if (d->marquee)
            printf("progress: marquee, %s (%d ms)\n", d->marquee_on ? "running" : "stopped", d->marquee_speed);
        else
            printf("progress: %d in %d..%d\n", d->pos, d->range_min, d->range_max);
    }
    printf("buttons:");
    for (int i = 0; i < d->nbuttons; i++)
        printf(" [%d] %s%s", d->buttons[i].id, d->buttons[i].text, d->buttons[i].enabled ? "" : " (disabled)");
    printf("\n");
    if (d->default_button)
        printf("default button: %d\n", d->default_button);
    if (d->verification)
        printf("[%c] %s\n", d->checked ? 'x' : ' ', d->verification);
    if (d->footer && d->footer_icon)
        printf("footer: %s (icon: %ld)\n", d->footer, (long)d->footer_icon);
    else if (d->footer)
        printf("footer: %s\n", d->footer);
    if (d->flags & TDF_EXPAND_FOOTER_AREA)
        print_expanded(d);
    fflush(stdout);
}

static HRESULT notify(DIALOG *d, uint32_t notification, intptr_t wParam, intptr_t lParam)
{
    return d->callback ? d->callback(d, notification, wParam, lParam, d->ref) : S_OK;
}

/* A press of a shown, enabled button closes the dialog unless the callback answers S_FALSE. */
static void press(DIALOG *d, int id)
{
    BUTTON *b = find(d->buttons, d->nbuttons, id);
    if (b && b->enabled && notify(d, TDN_BUTTON_CLICKED, id, 0) != S_FALSE)
        d->result = id;
}

/* Handles the posted messages in order, until the queue is empty or the dialog closes. */
static void drain(DIALOG *d)
{
    while (!d->result) {
        pthread_mutex_lock(&d->lock);
        int any = d->head < d->count;
        MESSAGE m = any ? d->queue[d->head++] : (MESSAGE){ 0 };
        if (d->head == d->count)
            d->head = d->count = 0;
        pthread_mutex_unlock(&d->lock);
        if (!any)
            return;
        BUTTON *b;
        switch (m.msg) {
        case TDM_CLICK_BUTTON:
            press(d, (int)m.wParam);
            continue;
        case TDM_ENABLE_BUTTON:
            if ((b = find(d->buttons, d->nbuttons, (int)m.wParam)))
                b->enabled = m.lParam != 0;
            break;
        case TDM_SET_ELEMENT_TEXT: {
            /* A posted message carries only the pointer: the text is read now, as Windows reads it. */
            char **element[] = { &d->content, &d->expanded, &d->footer, &d->instruction };
            char *text = m.text ? m.text : utf8((const WCHAR *)m.lParam);
            if ((size_t)m.wParam < sizeof element / sizeof *element)
                free(*element[m.wParam]), *element[m.wParam] = text;
            else
                free(text);
            break;
        }
        case TDM_SET_PROGRESS_BAR_RANGE:
            d->range_min = (int)(m.lParam & 0xFFFF), d->range_max = (int)((m.lParam >> 16) & 0xFFFF);
            break;
        case TDM_SET_PROGRESS_BAR_POS:
            d->pos = (int)m.wParam;
            break;
        case TDM_SET_MARQUEE_PROGRESS_BAR:
            d->marquee = m.wParam != 0;
            break;
        case TDM_SET_PROGRESS_BAR_MARQUEE:
            d->marquee_on = m.wParam != 0, d->marquee_speed = (int)m.lParam;
            break;
        case TDM_NAVIGATE_PAGE:
            load(d, (const TASKDIALOGCONFIG *)m.lParam);
            print_dialog(d);
            notify(d, TDN_DIALOG_CONSTRUCTED, 0, 0);
            notify(d, TDN_NAVIGATED, 0, 0);
            continue;
        default:
            continue;
        }
        print_dialog(d);
    }
}

/* Returns 1 with the next line in line, 0 when none came within wait_ms, -1 at the end of input. */
static int read_line(INPUT *in, int wait_ms, char *line)
{
    for (;;) {
        char *end = memchr(in->buf, '\n', in->len);
        if (end || in->len == sizeof in->buf || (in->eof && in->len)) {
            size_t n = end ? (size_t)(end - in->buf) : in->len, used = end ? n + 1 : n;
            memcpy(line, in->buf, n);
            line[n] = 0;
            if (n && line[n - 1] == '\r')
                line[n - 1] = 0;
            in->len -= used;
            memmove(in->buf, in->buf + used, in->len);
            return 1;
        }
        if (in->eof)
            return -1;
        struct pollfd p = { in->fd, POLLIN, 0 };
        if (poll(&p, 1, wait_ms) <= 0)
            return 0;
        ssize_t n = read(in->fd, in->buf + in->len, sizeof in->buf - in->len);
        if (n <= 0)
            in->eof = 1;
        else
            in->len += (size_t)n;
    }
}

static void act(DIALOG *d, char *line)
{
    char *end;
    long id = strtol(line, &end, 10);
    if (end != line && !*end) {
        if (find(d->radios, d->nradios, (int)id))
            d->radio = (int)id, print_dialog(d);
        else
            press(d, (int)id);
    } else if (!strcmp(line, "check") && d->verification) {
        d->checked = !d->checked;
        print_dialog(d);
    } else if (!strcmp(line, "help")) {
        notify(d, TDN_HELP, 0, 0);
    } else if (!strncmp(line, "link ", 5) && (d->flags & TDF_ENABLE_HYPERLINKS)) {
        char href[sizeof standard_input.buf + 8];
        snprintf(href, sizeof href, "href=\"%s\"", line + 5);
        char *texts[] = { d->content, d->expanded, d->footer };
        for (int i = 0; i < 3; i++)
            if (texts[i] && strstr(texts[i], href)) {
                WCHAR *url = convert("UTF-16LE", "UTF-8", line + 5, strlen(line + 5));
                notify(d, TDN_HYPERLINK_CLICKED, 0, (intptr_t)url);
                free(url);
                break;
            }
    }
}

/* Runs the dialog until a press closes it, or the input ends with no timer on. */
static int run(DIALOG *d)
{
    INPUT file = { .fd = -1 }, *in = &standard_input;
    const char *path = getenv("TASKDIALOG_INPUT");
    char line[sizeof standard_input.buf + 1];
    if (path) {
        in = &file;
        file.fd = open(path, O_RDONLY);
        file.eof = file.fd < 0;
    }
    pthread_mutex_init(&d->lock, NULL);
    print_dialog(d);
    notify(d, TDN_DIALOG_CONSTRUCTED, 0, 0);
    drain(d);
    if (!d->result)
        notify(d, TDN_CREATED, 0, 0);
    drain(d);
    long start = now_ms(), tick = start;
    while (!d->result) {
        int timer = d->flags & TDF_CALLBACK_TIMER;
        long wait = timer ? tick + TIMER_MS - now_ms() : 50;
        int got = read_line(in, wait < 0 ? 0 : wait > 50 ? 50 : (int)wait, line);
        if (got > 0)
            act(d, line);
        else if (got < 0 && !timer)
            d->result = IDCANCEL;
        drain(d);
        if (timer && !d->result && now_ms() >= tick + TIMER_MS) {
            tick = now_ms();
            if (notify(d, TDN_TIMER, tick - start, 0) == S_FALSE)
                start = now_ms();
            drain(d);
        }
    }
    notify(d, TDN_DESTROYED, 0, 0);
    if (file.fd >= 0)
        close(file.fd);
    for (size_t i = d->head; i < d->count; i++)
        free(d->queue[i].text);
    free(d->queue);
    clear_page(d);
    pthread_mutex_destroy(&d->lock);
    return d->result;
}

HRESULT TaskDialog(void *hwndParent, void *hInstance, const WCHAR *pszWindowTitle, const WCHAR *pszMainInstruction,
                   const WCHAR *pszContent, int32_t dwCommonButtons, int32_t pszIcon, int32_t *pnButton)
{
    DIALOG d = { 0 };
    d.title = utf8(pszWindowTitle);
    d.instruction = utf8(pszMainInstruction);
    d.content = utf8(pszContent);
    d.icon = pszIcon;
    add_common_buttons(&d, dwCommonButtons);
    int pressed = run(&d);
    if (pnButton)
        *pnButton = pressed;
    return S_OK;
}

HRESULT TaskDialogIndirect(const TASKDIALOGCONFIG *pTaskConfig, int32_t *pnButton, int32_t *pnRadioButton,
                           int32_t *pfVerificationFlagChecked)
{
    DIALOG d = { 0 };
    if (!pTaskConfig || pTaskConfig->cbSize != sizeof *pTaskConfig)
        return E_INVALIDARG;
    load(&d, pTaskConfig);
    int pressed = run(&d);
    if (pnButton)
        *pnButton = pressed;
    if (pnRadioButton)
        *pnRadioButton = d.radio;
    if (pfVerificationFlagChecked)
        *pfVerificationFlagChecked = d.checked;
    return S_OK;
}

static void queue(DIALOG *d, MESSAGE m)
{
    pthread_mutex_lock(&d->lock);
    if (d->count == d->capacity) {
        d->capacity = d->capacity ? 2 * d->capacity : 16;
        d->queue = realloc(d->queue, d->capacity * sizeof *d->queue);
    }
    d->queue[d->count++] = m;
    pthread_mutex_unlock(&d->lock);
}

/* Queues the message for the dialog that hWnd points at; run handles it once the callback returns. */
int32_t PostMessage(void *hWnd, uint32_t Msg, intptr_t wParam, intptr_t lParam)
{
    queue(hWnd, (MESSAGE){ Msg, wParam, lParam, NULL });
    return 1;
}

/* Reads an element text before it returns, as a sent message is handled before SendMessage
 * returns; the dialog shows the change when run next handles its queue. */
intptr_t SendMessage(void *hWnd, uint32_t Msg, intptr_t wParam, intptr_t lParam)
{
    char *text = Msg == TDM_SET_ELEMENT_TEXT ? utf8((const WCHAR *)lParam) : NULL;
    queue(hWnd, (MESSAGE){ Msg, wParam, lParam, text });
    return 0;
}
