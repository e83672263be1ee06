/* Stand-in for the Win32 functions (kernel32.dll, user32.dll) and the MFC entry (mfc140u.dll)
 * that the parts call through DllImport. Mono has no Win32; each assembly's .dll.config maps
 * those DLLs to this library. Only the functions the code calls are here.
 *
 * kernel32: a module loaded as a data file is the file's bytes in memory; FindResource walks the
 * PE resource directory (type, then name, then the first language) to a data entry, and
 * LoadResource hands back the bytes it points at. A file that is not a PE module fails to load,
 * and a missing resource gives 0, as on Windows. */
#include <stdio.h>
#include <stdlib.h>
#include <stdint.h>
#include <string.h>

typedef struct {
    unsigned char *bytes;
    long size;
} module_t;

static uint16_t u16(const module_t *m, long at) { return (at >= 0 && at + 2 <= m->size) ? (uint16_t)(m->bytes[at] | m->bytes[at + 1] << 8) : 0; }
static uint32_t u32(const module_t *m, long at) { return u16(m, at) | (uint32_t)u16(m, at + 2) << 16; }

/* The PE header's offset, or 0 when the bytes are no PE module. */
static long pe_header(const module_t *m)
{
    long pe;
    if (m->size < 64 || m->bytes[0] != 'M' || m->bytes[1] != 'Z')
        return 0;
    pe = u32(m, 60);
    if (pe <= 0 || pe + 24 > m->size || memcmp(m->bytes + pe, "PE\0\0", 4) != 0)
        return 0;
    return pe;
}

/* The file offset of a relative virtual address, found through the section table; -1 when no
 * section holds it. */
static long rva_to_offset(const module_t *m, uint32_t rva)
{
    long pe = pe_header(m);
    int sections = u16(m, pe + 6);
    long table = pe + 24 + u16(m, pe + 20);
    for (int i = 0; i < sections; i++) {
        long s = table + 40L * i;
        uint32_t va = u32(m, s + 12), size = u32(m, s + 8), raw = u32(m, s + 20);
        if (size == 0)
            size = u32(m, s + 16);
        if (rva >= va && rva < va + size)
            return raw + (rva - va);
    }
    return -1;
}

/* The entry of a resource directory whose integer id is `id` (or the first entry when id is -1):
 * the offset of what it points at, relative to the resource section, or -1. */
static long find_entry(const module_t *m, long root, long dir, int id)
{
    int named = u16(m, root + dir + 12), ids = u16(m, root + dir + 14);
    for (int i = 0; i < named + ids; i++) {
        long entry = root + dir + 16 + 8L * i;
        uint32_t name = u32(m, entry);
        if (id == -1 || (!(name & 0x80000000u) && (int)name == id))
            return u32(m, entry + 4);
    }
    return -1;
}

void *LoadLibraryEx(const char *fileName, void *file, uint32_t flags)
{
    FILE *f = fopen(fileName, "rb");
    module_t *m;
    (void)file; (void)flags;
    if (!f)
        return NULL;
    m = calloc(1, sizeof *m);
    fseek(f, 0, SEEK_END);
    m->size = ftell(f);
    fseek(f, 0, SEEK_SET);
    m->bytes = malloc(m->size > 0 ? m->size : 1);
    if (fread(m->bytes, 1, m->size, f) != (size_t)m->size || !pe_header(m)) {
        fclose(f);
        free(m->bytes);
        free(m);
        return NULL;
    }
    fclose(f);
    return m;
}

int FreeLibrary(void *module)
{
    module_t *m = module;
    if (!m)
        return 0;
    free(m->bytes);
    free(m);
    return 1;
}

/* The handle of a resource is the file offset of its data entry (offset 0 never is one). */
void *FindResource(void *module, int name, int type)
{
    module_t *m = module;
    long pe, optional, root, at;
    uint32_t rva;
    if (!m)
        return NULL;
    pe = pe_header(m);
    optional = pe + 24;
    /* The data directories follow the optional header's fixed part: 96 bytes in PE32, 112 in
     * PE32+; the resource table is the third. */
    rva = u32(m, optional + (u16(m, optional) == 0x20b ? 112 : 96) + 2 * 8);
    root = rva ? rva_to_offset(m, rva) : -1;
    if (root < 0)
        return NULL;
    at = find_entry(m, root, 0, type);
    if (at < 0 || !(at & 0x80000000L))
        return NULL;
    at = find_entry(m, root, at & 0x7fffffffL, name);
    if (at < 0 || !(at & 0x80000000L))
        return NULL;
    at = find_entry(m, root, at & 0x7fffffffL, -1);
    if (at < 0 || (at & 0x80000000L))
        return NULL;
    return (void *)(intptr_t)(root + at);
}

uint32_t SizeofResource(void *module, void *resource)
{
    module_t *m = module;
    if (!m || !resource)
        return 0;
    return u32(m, (long)(intptr_t)resource + 4);
}

void *LoadResource(void *module, void *resource)
{
    module_t *m = module;
    long at;
    if (!m || !resource)
        return NULL;
    at = rva_to_offset(m, u32(m, (long)(intptr_t)resource));
    if (at < 0 || at + (long)SizeofResource(module, resource) > m->size)
        return NULL;
    return m->bytes + at;
}

void *LockResource(void *resourceData)
{
    return resourceData;
}

/* user32: the windows are the host's (Windows Forms under Mono), so the MFC stand-in hands in
 * the function that tells whether a window exists; IsWindow answers through it. */
typedef int (*window_query_t)(void *window);
static window_query_t window_exists;

void SetWindowQuery(window_query_t query)
{
    window_exists = query;
}

int IsWindow(void *window)
{
    return window && window_exists ? window_exists(window) != 0 : 0;
}

/* MFC: CDialog::CDialog(LPCTSTR lpszTemplateName, CWnd *pParentWnd), which keeps the template
 * (a name, or a resource id in the low word) and the parent window. An ELF symbol cannot hold
 * the decorated name, so the .dll.config maps that entry to this one. */
typedef struct {
    const uint16_t *template_name;
    void *parent;
} cdialog_t;

cdialog_t *CDialog_CDialog(cdialog_t *dialog, const uint16_t *templateName, void *parentWindow)
{
    dialog->template_name = templateName;
    dialog->parent = parentWindow;
    return dialog;
}
