/*
 * Stand-in for the Windows DLLs that the add-ins import, for Linux/Mono (one library, reached
 * through the dllmaps in Jallavik.Client.DatabaseAddinCommons.dll.config):
 *   kernel32  FindNLSString                         - search in UTF-16 text, ignoring case and accents
 *   oleaut32  GetActiveObject, ole32 CoGetObject    - the host's running objects, which the host
 *             stand-in registers with JallavikRegisterActiveObject / JallavikRegisterNamedObject
 *   ELocation SetLocationData, SetCurrentLocationID, FormatNumberSupercanonicEx - number formatting
 *   advapi32  CredWriteW, CredReadW, CredDeleteW    - generic credentials kept in ~/.jallavik-credentials
 *   credui    CredUIPromptForCredentials, CredUIPromptForWindowsCredentials,
 *             CredPackAuthenticationBuffer, CredUnPackAuthenticationBuffer - no dialog: the answer
 *             comes from JALLAVIK_CREDUI_USER / JALLAVIK_CREDUI_PASSWORD, else "cancelled"
 *   pcoem3    OEMGetString, OEMGetOEMID, OEMConvertString - OEM strings from the key=value file
 *             named by JALLAVIK_OEM_FILE (default ~/.jallavik-oem.ini)
 * Strings from .NET arrive as NUL-terminated UTF-16 (uint16_t).
 */
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef uint16_t wch;
typedef int32_t HRESULT;
typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static size_t wlen(const wch *s) { size_t n = 0; while (s && s[n]) n++; return n; }

static wch *wdup(const wch *s)
{
    size_t n = wlen(s);
    wch *r = malloc((n + 1) * sizeof(wch));
    memcpy(r, s, n * sizeof(wch));
    r[n] = 0;
    return r;
}

/* UTF-16 <-> UTF-8 for the files this library keeps (BMP is enough for names and numbers). */
static char *to_utf8(const wch *s)
{
    size_t n = wlen(s), o = 0;
    char *r = malloc(n * 3 + 1);
    for (size_t i = 0; i < n; i++) {
        wch c = s[i];
        if (c < 0x80) r[o++] = (char)c;
        else if (c < 0x800) { r[o++] = 0xC0 | (c >> 6); r[o++] = 0x80 | (c & 0x3F); }
        else { r[o++] = 0xE0 | (c >> 12); r[o++] = 0x80 | ((c >> 6) & 0x3F); r[o++] = 0x80 | (c & 0x3F); }
    }
    r[o] = 0;
    return r;
}

static wch *from_utf8(const char *s)
{
    size_t n = strlen(s), o = 0;
    wch *r = malloc((n + 1) * sizeof(wch));
    for (size_t i = 0; i < n; i++) {
        unsigned char c = s[i];
        if (c < 0x80) r[o++] = c;
        else if ((c & 0xE0) == 0xC0 && i + 1 < n) { r[o++] = ((c & 0x1F) << 6) | (s[i + 1] & 0x3F); i++; }
        else if ((c & 0xF0) == 0xE0 && i + 2 < n) { r[o++] = ((c & 0x0F) << 12) | ((s[i + 1] & 0x3F) << 6) | (s[i + 2] & 0x3F); i += 2; }
    }
    r[o] = 0;
    return r;
}

/* ---------------------------------------------------------------- kernel32 FindNLSString */

#define NORM_IGNORECASE 0x1
#define NORM_IGNORENONSPACE 0x2
#define FIND_STARTSWITH 0x100000
#define FIND_ENDSWITH 0x200000

static wch fold(wch c)
{
    if (c >= 'A' && c <= 'Z') return c + 32;
    if (c >= 0xC0 && c <= 0xDE && c != 0xD7) return c + 32;
    return c;
}

static int nonspacing(wch c) { return c >= 0x300 && c <= 0x36F; }

/* Base letters of the precomposed Latin-1 letters from 0xC0 ('.' where there is none). */
static const char latin1_base[] = "AAAAAA.CEEEEIIII.NOOOOO..UUUUY..aaaaaa.ceeeeiiii.nooooo..uuuuy.y";
static wch base(wch c) { return c >= 0xC0 && c <= 0xFF && latin1_base[c - 0xC0] != '.' ? (wch)latin1_base[c - 0xC0] : c; }

/* Length of source matched by find at src, or -1. */
static int match_at(const wch *src, int slen, const wch *find, int flen, uint32_t flags)
{
    int i = 0, j = 0;
    while (j < flen) {
        if (flags & NORM_IGNORENONSPACE) {
            if (nonspacing(find[j])) { j++; continue; }
            if (i < slen && nonspacing(src[i]) && i > 0) { i++; continue; }
        }
        if (i >= slen) return -1;
        wch a = src[i], b = find[j];
        if (flags & NORM_IGNORENONSPACE) { a = base(a); b = base(b); }
        if (flags & NORM_IGNORECASE) { a = fold(a); b = fold(b); }
        if (a != b) return -1;
        i++; j++;
    }
    return i;
}

int FindNLSString(int locale, uint32_t flags, const wch *src, int slen, const wch *find, int flen, int *found)
{
    (void)locale;
    if (!src || !find) { errno = 87; return -1; }
    if (slen < 0) slen = (int)wlen(src);
    if (flen < 0) flen = (int)wlen(find);
    int last = (flags & FIND_STARTSWITH) ? 0 : slen;
    for (int start = 0; start <= last; start++) {
        int n = match_at(src + start, slen - start, find, flen, flags);
        if (n >= 0 && (!(flags & FIND_ENDSWITH) || start + n == slen)) {
            if (found) *found = n;
            return start;
        }
    }
    return -1;
}

/* ------------------------------------------------- oleaut32 / ole32: the host's running objects */

typedef struct IUnknown IUnknown;
typedef struct {
    HRESULT (*QueryInterface)(IUnknown *, const GUID *, void **);
    uint32_t (*AddRef)(IUnknown *);
    uint32_t (*Release)(IUnknown *);
} IUnknownVtbl;
struct IUnknown { const IUnknownVtbl *vtbl; };

#define S_OK 0
#define E_NOINTERFACE ((HRESULT)0x80004002)
#define MK_E_UNAVAILABLE ((HRESULT)0x800401E3)

static const GUID IID_IUnknown = { 0, 0, 0, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };

/* A forwarder around a managed object's IUnknown, so that Mono sees a real COM object. */
typedef struct { IUnknown base; int refs; IUnknown *inner; } Forwarder;

static HRESULT fw_qi(IUnknown *self, const GUID *iid, void **out)
{
    if (!memcmp(iid, &IID_IUnknown, sizeof(GUID))) {
        self->vtbl->AddRef(self);
        *out = self;
        return S_OK;
    }
    IUnknown *inner = ((Forwarder *)self)->inner;
    return inner->vtbl->QueryInterface(inner, iid, out);
}

static uint32_t fw_addref(IUnknown *self) { return __sync_add_and_fetch(&((Forwarder *)self)->refs, 1); }

static uint32_t fw_release(IUnknown *self)
{
    Forwarder *f = (Forwarder *)self;
    int n = __sync_sub_and_fetch(&f->refs, 1);
    if (n == 0) {
        f->inner->vtbl->Release(f->inner);
        free(f);
    }
    return n;
}

static const IUnknownVtbl fw_vtbl = { fw_qi, fw_addref, fw_release };

static IUnknown *forward(IUnknown *inner)
{
    Forwarder *f = malloc(sizeof *f);
    f->base.vtbl = &fw_vtbl;
    f->refs = 1;
    f->inner = inner;
    inner->vtbl->AddRef(inner);
    return &f->base;
}

static int same_name(const wch *a, const wch *b)
{
    size_t n = wlen(a);
    if (n != wlen(b)) return 0;
    for (size_t i = 0; i < n; i++)
        if (fold(a[i]) != fold(b[i])) return 0;
    return 1;
}

#define MAX_OBJECTS 32
static struct { GUID clsid; wch *name; IUnknown *obj; } objects[MAX_OBJECTS];

static void put_object(const GUID *clsid, const wch *name, IUnknown *obj)
{
    pthread_mutex_lock(&lock);
    int free_slot = -1;
    for (int i = 0; i < MAX_OBJECTS; i++) {
        int same = objects[i].obj && (clsid ? !objects[i].name && !memcmp(&objects[i].clsid, clsid, sizeof(GUID))
                                            : objects[i].name && same_name(objects[i].name, name));
        if (same) {
            objects[i].obj->vtbl->Release(objects[i].obj);
            free(objects[i].name);
            objects[i].obj = NULL;
            objects[i].name = NULL;
        }
        if (!objects[i].obj && free_slot < 0) free_slot = i;
    }
    if (obj && free_slot >= 0) {
        obj->vtbl->AddRef(obj);
        objects[free_slot].obj = obj;
        if (clsid) objects[free_slot].clsid = *clsid;
        else objects[free_slot].name = wdup(name);
    }
    pthread_mutex_unlock(&lock);
}

static IUnknown *get_object(const GUID *clsid, const wch *name)
{
    IUnknown *r = NULL;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MAX_OBJECTS && !r; i++) {
        if (!objects[i].obj) continue;
        if (clsid && !objects[i].name && !memcmp(&objects[i].clsid, clsid, sizeof(GUID))) r = forward(objects[i].obj);
        if (name && objects[i].name && same_name(objects[i].name, name)) r = forward(objects[i].obj);
    }
    pthread_mutex_unlock(&lock);
    return r;
}

/* Exports for the host stand-in: register (or with obj NULL, revoke) a running object. */
void JallavikRegisterActiveObject(const GUID *clsid, IUnknown *obj) { put_object(clsid, NULL, obj); }
void JallavikRegisterNamedObject(const wch *displayName, IUnknown *obj) { put_object(NULL, displayName, obj); }

HRESULT GetActiveObject(const GUID *clsid, void *reserved, IUnknown **out)
{
    (void)reserved;
    *out = get_object(clsid, NULL);
    return *out ? S_OK : MK_E_UNAVAILABLE;
}

/* Mono does not apply PreserveSig=false to this import: it passes no out pointer and takes the
   returned pointer as the object, so a name that is not registered gives a null object. */
IUnknown *CoGetObject(const wch *name, void *bindOpts, const GUID *iid)
{
    (void)bindOpts;
    (void)iid;
    if (!name || wlen(name) < 6) return NULL;
    return get_object(NULL, name);
}

/* ------------------------------------------------------------------ ELocation number formatting */

/* Location data, shared with the host stand-in: "CountryCode=49;AreaCode=2302;InternationalPrefix=00;NationalPrefix=0" */
typedef struct { char id[64]; char cc[8], ac[16], intl[8], natl[8]; } Location;
#define MAX_LOCATIONS 16
static Location locations[MAX_LOCATIONS];
static char current_location[64];

static void field(const char *data, const char *key, char *out, size_t size)
{
    const char *p = data;
    size_t kl = strlen(key);
    out[0] = 0;
    while (p && *p) {
        while (*p == ';' || *p == ' ') p++;
        if (!strncasecmp(p, key, kl) && p[kl] == '=') {
            p += kl + 1;
            size_t n = strcspn(p, ";");
            if (n >= size) n = size - 1;
            memcpy(out, p, n);
            out[n] = 0;
            return;
        }
        p = strchr(p, ';');
    }
}

int SetLocationData(const wch *id, const wch *data)
{
    char *sid = to_utf8(id), *sdata = to_utf8(data);
    pthread_mutex_lock(&lock);
    Location *l = NULL;
    for (int i = 0; i < MAX_LOCATIONS && !l; i++)
        if (!strcmp(locations[i].id, sid)) l = &locations[i];
    for (int i = 0; i < MAX_LOCATIONS && !l; i++)
        if (!locations[i].id[0]) l = &locations[i];
    if (l) {
        snprintf(l->id, sizeof l->id, "%s", sid);
        field(sdata, "CountryCode", l->cc, sizeof l->cc);
        field(sdata, "AreaCode", l->ac, sizeof l->ac);
        field(sdata, "InternationalPrefix", l->intl, sizeof l->intl);
        field(sdata, "NationalPrefix", l->natl, sizeof l->natl);
    }
    pthread_mutex_unlock(&lock);
    free(sid);
    free(sdata);
    return l != NULL;
}

void SetCurrentLocationID(const wch *id)
{
    char *sid = to_utf8(id);
    pthread_mutex_lock(&lock);
    snprintf(current_location, sizeof current_location, "%s", sid);
    pthread_mutex_unlock(&lock);
    free(sid);
}

static int starts(const char *s, const char *prefix) { return prefix[0] && !strncmp(s, prefix, strlen(prefix)); }

/* "+", country code, area code, subscriber digits; with options & 1 a '-' before the extension.
   A "(0)" after the country code is the national prefix and is dropped. */
void FormatNumberSupercanonicEx(const wch *number, uint32_t options, wch **result, int size)
{
    char digits[256], out[300];
    int nd = 0, dash = -1, plus = 0;
    Location loc = { "", "", "", "00", "0" };
    size_t n = wlen(number);
    for (size_t i = 0; i < n && nd < 255; i++) {
        wch c = number[i];
        if (c >= '0' && c <= '9') digits[nd++] = (char)c;
        else if (c == '+' && nd == 0) plus = 1;
        else if (c == '(' && nd > 0 && i + 2 < n && number[i + 1] == '0' && number[i + 2] == ')') i += 2;
        else if (c == '-' && nd > 0) dash = nd;
    }
    digits[nd] = 0;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MAX_LOCATIONS; i++)
        if (locations[i].id[0] && !strcmp(locations[i].id, current_location)) loc = locations[i];
    pthread_mutex_unlock(&lock);

    const char *rest = digits, *prefix = "";
    char local[40] = "";
    if (nd == 0) out[0] = 0;
    else {
        if (plus) prefix = "";
        else if (starts(digits, loc.intl)) rest = digits + strlen(loc.intl);
        else if (starts(digits, loc.natl)) { rest = digits + strlen(loc.natl); prefix = loc.cc; }
        else { snprintf(local, sizeof local, "%s%s", loc.cc, loc.ac); prefix = local; }
        int skipped = (int)(rest - digits);
        if ((options & 1) && dash > skipped && dash < nd)
            snprintf(out, sizeof out, "+%s%.*s-%s", prefix, dash - skipped, rest, digits + dash);
        else
            snprintf(out, sizeof out, "+%s%s", prefix, rest);
    }
    if (!result || size <= 0) return;
    /* The caller marshals a ref string: hand back a new buffer, which the marshaller frees. */
    wch *r = malloc(size * sizeof(wch));
    int i = 0;
    for (; out[i] && i < size - 1; i++) r[i] = (unsigned char)out[i];
    r[i] = 0;
    *result = r;
}

/* ------------------------------------------------------------------------ advapi32 credentials */

typedef struct {
    uint32_t Flags, Type;
    wch *TargetName, *Comment;
    uint32_t LastWrittenLow, LastWrittenHigh;
    uint32_t CredentialBlobSize;
    uint8_t *CredentialBlob;
    uint32_t Persist, AttributeCount;
    void *Attributes;
    wch *TargetAlias, *UserName;
} CREDENTIALW;

#define ERROR_NOT_FOUND 1168
#define ERROR_INVALID_PARAMETER 87
#define ERROR_CANCELLED 1223
#define ERROR_INSUFFICIENT_BUFFER 122

static char *cred_path(void)
{
    static char path[1024];
    const char *home = getenv("HOME");
    snprintf(path, sizeof path, "%s/.jallavik-credentials", home ? home : ".");
    return path;
}

static void hex(FILE *f, const uint8_t *p, size_t n) { for (size_t i = 0; i < n; i++) fprintf(f, "%02x", p[i]); }

static size_t unhex(const char *s, uint8_t *out)
{
    size_t n = 0;
    unsigned v;
    while (s[0] && s[1] && sscanf(s, "%2x", &v) == 1) { out[n++] = (uint8_t)v; s += 2; }
    return n;
}

/* The store file: a line "type target user blob" per credential, each field hex-encoded. */
typedef struct { unsigned type; uint8_t target[1024], user[1024], blob[2560]; size_t tl, ul, bl; } CredLine;

static int read_line(FILE *f, CredLine *c)
{
    char line[9000], t[2100], u[2100], b[5200];
    if (!fgets(line, sizeof line, f)) return 0;
    t[0] = u[0] = b[0] = 0;
    if (sscanf(line, "%u %2048s %2048s %5120s", &c->type, t, u, b) < 2) return read_line(f, c);
    if (!strcmp(u, "-")) u[0] = 0;
    if (!strcmp(b, "-")) b[0] = 0;
    c->tl = unhex(t, c->target);
    c->ul = unhex(u, c->user);
    c->bl = unhex(b, c->blob);
    return 1;
}

static void write_line(FILE *f, const CredLine *c)
{
    fprintf(f, "%u ", c->type);
    hex(f, c->target, c->tl);
    fputc(' ', f);
    if (c->ul) hex(f, c->user, c->ul); else fputc('-', f);
    fputc(' ', f);
    if (c->bl) hex(f, c->blob, c->bl); else fputc('-', f);
    fputc('\n', f);
}

/* Copies every line but the one for (type, target) to a new file; returns whether it was there. */
static int rewrite_without(unsigned type, const wch *target, const CredLine *add)
{
    char tmp[1100];
    snprintf(tmp, sizeof tmp, "%s.tmp", cred_path());
    FILE *in = fopen(cred_path(), "r"), *out = fopen(tmp, "w");
    if (!out) { if (in) fclose(in); return -1; }
    size_t tl = wlen(target) * 2;
    int found = 0;
    CredLine c;
    while (in && read_line(in, &c)) {
        if (c.type == type && c.tl == tl && !memcmp(c.target, target, tl)) { found = 1; continue; }
        write_line(out, &c);
    }
    if (add) write_line(out, add);
    if (in) fclose(in);
    fclose(out);
    rename(tmp, cred_path());
    return found;
}

int CredWriteW(const CREDENTIALW *cred, uint32_t flags)
{
    (void)flags;
    if (!cred || !cred->TargetName || wlen(cred->TargetName) * 2 > sizeof(((CredLine *)0)->target)
        || wlen(cred->UserName) * 2 > sizeof(((CredLine *)0)->user) || cred->CredentialBlobSize > sizeof(((CredLine *)0)->blob)) {
        errno = ERROR_INVALID_PARAMETER;
        return 0;
    }
    static CredLine c;
    pthread_mutex_lock(&lock);
    c.type = cred->Type;
    c.tl = wlen(cred->TargetName) * 2;
    memcpy(c.target, cred->TargetName, c.tl);
    c.ul = wlen(cred->UserName) * 2;
    if (c.ul) memcpy(c.user, cred->UserName, c.ul);
    c.bl = cred->CredentialBlobSize;
    if (c.bl) memcpy(c.blob, cred->CredentialBlob, c.bl);
    int r = rewrite_without(cred->Type, cred->TargetName, &c);
    pthread_mutex_unlock(&lock);
    return r >= 0;
}

int CredReadW(const wch *target, uint32_t type, uint32_t flags, CREDENTIALW **out)
{
    (void)flags;
    *out = NULL;
    if (!target) { errno = ERROR_INVALID_PARAMETER; return 0; }
    static CredLine c;
    size_t tl = wlen(target) * 2;
    pthread_mutex_lock(&lock);
    FILE *f = fopen(cred_path(), "r");
    while (f && read_line(f, &c)) {
        if (c.type != type || c.tl != tl || memcmp(c.target, target, tl)) continue;
        /* one allocation holds the structure and its strings, as CredFree expects */
        CREDENTIALW *r = calloc(1, sizeof *r + c.tl + 2 + c.ul + 2 + c.bl);
        uint8_t *p = (uint8_t *)(r + 1);
        r->Type = type;
        r->TargetName = (wch *)p; memcpy(p, c.target, c.tl); p += c.tl + 2;
        r->UserName = (wch *)p; memcpy(p, c.user, c.ul); p += c.ul + 2;
        r->CredentialBlob = p; memcpy(p, c.blob, c.bl);
        r->CredentialBlobSize = (uint32_t)c.bl;
        r->Persist = 3;
        *out = r;
        break;
    }
    if (f) fclose(f);
    pthread_mutex_unlock(&lock);
    if (!*out) errno = ERROR_NOT_FOUND;
    return *out != NULL;
}

int CredDeleteW(const wch *target, uint32_t type, uint32_t flags)
{
    (void)flags;
    if (!target) { errno = ERROR_INVALID_PARAMETER; return 0; }
    pthread_mutex_lock(&lock);
    int r = rewrite_without(type, target, NULL);
    pthread_mutex_unlock(&lock);
    if (r <= 0) errno = ERROR_NOT_FOUND;
    return r > 0;
}

void CredFree(void *p) { free(p); }

/* ------------------------------------------------------------------------------ credui prompts */

static int copy_env(const char *name, wch *out, int max)
{
    const char *v = getenv(name);
    if (!v) return -1;
    wch *w = from_utf8(v);
    int n = (int)wlen(w);
    if (n > max - 1) n = max - 1;
    if (out && max > 0) { memcpy(out, w, n * sizeof(wch)); out[n] = 0; }
    free(w);
    return n;
}

int CredUIPromptForCredentials(void *info, const wch *target, void *reserved, int error, wch *user, int maxUser,
                               wch *password, int maxPassword, int *save, int flags)
{
    (void)info; (void)target; (void)reserved; (void)error; (void)save; (void)flags;
    if (!getenv("JALLAVIK_CREDUI_USER")) return ERROR_CANCELLED;
    copy_env("JALLAVIK_CREDUI_USER", user, maxUser);
    if (copy_env("JALLAVIK_CREDUI_PASSWORD", password, maxPassword) < 0 && maxPassword > 0) password[0] = 0;
    return 0;
}

/* Packed generic credentials: user name and password, each NUL-terminated UTF-16. */
static int pack(const wch *user, const wch *password, uint8_t *out, int *size)
{
    int ul = (int)wlen(user) + 1, pl = (int)wlen(password) + 1, need = (ul + pl) * 2;
    if (!out || *size < need) { *size = need; errno = ERROR_INSUFFICIENT_BUFFER; return 0; }
    memset(out, 0, need);
    if (user) memcpy(out, user, (ul - 1) * 2);
    if (password) memcpy(out + ul * 2, password, (pl - 1) * 2);
    *size = need;
    return 1;
}

int CredPackAuthenticationBuffer(int flags, const wch *user, const wch *password, uint8_t *out, int *size)
{
    (void)flags;
    return pack(user, password, out, size);
}

uint32_t CredUIPromptForWindowsCredentials(void *info, int error, uint32_t *package, const uint8_t *in, uint32_t inSize,
                                           void **out, uint32_t *outSize, int *save, int flags)
{
    (void)info; (void)error; (void)package; (void)save; (void)flags;
    *out = NULL;
    *outSize = 0;
    if (!getenv("JALLAVIK_CREDUI_USER") && !getenv("JALLAVIK_CREDUI_PASSWORD")) return ERROR_CANCELLED;
    wch user[256], password[256];
    if (copy_env("JALLAVIK_CREDUI_USER", user, 256) < 0) {
        /* keep the user name that the caller packed in */
        int n = 0;
        while (in && (uint32_t)(n + 1) * 2 <= inSize && n < 255 && ((const wch *)in)[n]) { user[n] = ((const wch *)in)[n]; n++; }
        user[n] = 0;
    }
    if (copy_env("JALLAVIK_CREDUI_PASSWORD", password, 256) < 0) password[0] = 0;
    int size = 0;
    pack(user, password, NULL, &size);
    *out = malloc(size);
    pack(user, password, *out, &size);
    *outSize = (uint32_t)size;
    return 0;
}

/* The lengths are the buffers' sizes in characters going in, and the characters written, the
 * terminating NUL included, coming out; a buffer too small fails with the size it needs. */
int CredUnPackAuthenticationBuffer(int flags, const uint8_t *buffer, uint32_t size, wch *user, int *userLen,
                                   wch *domain, int *domainLen, wch *password, int *passwordLen)
{
    (void)flags;
    if (!buffer || size < 4 || !userLen || !domainLen || !passwordLen) { errno = ERROR_INVALID_PARAMETER; return 0; }
    const wch *u = (const wch *)buffer, *p = u + wlen(u) + 1;
    int ul = (int)wlen(u) + 1, pl = (int)wlen(p) + 1;
    if (*userLen < ul || *domainLen < 1 || *passwordLen < pl) {
        *userLen = ul; *domainLen = 1; *passwordLen = pl;
        errno = ERROR_INSUFFICIENT_BUFFER;
        return 0;
    }
    if (user) memcpy(user, u, ul * 2);
    if (domain) domain[0] = 0;
    if (password) memcpy(password, p, pl * 2);
    *userLen = ul; *domainLen = 1; *passwordLen = pl;
    return 1;
}

/* ---------------------------------------------------------------------------------- pcoem3 */

static const char *oem_value(const char *key, char *out, size_t size)
{
    char path[1024], line[1024];
    const char *file = getenv("JALLAVIK_OEM_FILE");
    if (!file) {
        const char *home = getenv("HOME");
        snprintf(path, sizeof path, "%s/.jallavik-oem.ini", home ? home : ".");
        file = path;
    }
    FILE *f = fopen(file, "r");
    const char *r = NULL;
    size_t kl = strlen(key);
    while (f && !r && fgets(line, sizeof line, f)) {
        line[strcspn(line, "\r\n")] = 0;
        if (!strncmp(line, key, kl) && line[kl] == '=') {
            snprintf(out, size, "%s", line + kl + 1);
            r = out;
        }
    }
    if (f) fclose(f);
    return r;
}

/* Mono reads the result with PtrToStringAuto, which is UTF-8 on Linux. */
const char *OEMGetString(const wch *key)
{
    static __thread char value[1024];
    char *k = to_utf8(key);
    const char *r = oem_value(k, value, sizeof value);
    free(k);
    return r;
}

uint32_t OEMGetOEMID(void)
{
    char value[32];
    return oem_value("OEMID", value, sizeof value) ? (uint32_t)strtoul(value, NULL, 10) : 0;
}

/* Replaces each %KEY% that the OEM file names with its value, within maxLen characters. */
void OEMConvertString(wch *s, uint32_t maxLen)
{
    if (!s || !maxLen) return;
    char *in = to_utf8(s), out[4096], value[1024], key[256];
    size_t o = 0;
    for (char *p = in; *p && o < sizeof out - 1;) {
        char *end = p[0] == '%' ? strchr(p + 1, '%') : NULL;
        if (end && (size_t)(end - p - 1) < sizeof key) {
            memcpy(key, p + 1, end - p - 1);
            key[end - p - 1] = 0;
            if (oem_value(key, value, sizeof value)) {
                o += snprintf(out + o, sizeof out - o, "%s", value);
                if (o > sizeof out - 1) o = sizeof out - 1;
                p = end + 1;
                continue;
            }
        }
        out[o++] = *p++;
    }
    out[o] = 0;
    wch *w = from_utf8(out);
    size_t n = wlen(w);
    if (n > maxLen - 1) n = maxLen - 1;
    memcpy(s, w, n * sizeof(wch));
    s[n] = 0;
    free(w);
    free(in);
}

/* For the host stand-in: a real COM object around a managed object's IUnknown (one reference). */
IUnknown *JallavikForward(IUnknown *inner) { return forward(inner); }
