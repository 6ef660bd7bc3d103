/* Stand-in for shell32.dll (Windows shell) on Linux, built by gcc as libshell32.so.
 * SHGetFileInfo (002 ShellInfo.TypeName) answers from the file system: the display name is the file name,
 * the type name is made from the extension as the Czech shell names a type it has no program for
 * ("Soubor PDF", a folder "Složka souborů"), and there are no icons (hIcon 0, iIcon 0).
 * The caller's DllImport is Ansi: strings arrive and go back as UTF-8 (Mono marshals "Ansi" so on Unix);
 * SHFILEINFO holds char szDisplayName[260] and char szTypeName[80]. */
#include <stddef.h>
#include <stdint.h>
#include <string.h>
#include <ctype.h>
#include <sys/stat.h>

#define MAX_PATH 260
#define FILE_ATTRIBUTE_READONLY 0x1
#define FILE_ATTRIBUTE_DIRECTORY 0x10
#define FILE_ATTRIBUTE_NORMAL 0x80
#define SHGFI_DISPLAYNAME 0x200
#define SHGFI_TYPENAME 0x400
#define SHGFI_ATTRIBUTES 0x800
#define SHGFI_USEFILEATTRIBUTES 0x10

typedef struct
{
    void *hIcon;
    int32_t iIcon;
    uint32_t dwAttributes;
    char szDisplayName[MAX_PATH];
    char szTypeName[80];
} SHFILEINFOA;

static void copy(char *to, size_t size, const char *from)
{
    size_t n = strlen(from);
    if (n >= size) n = size - 1;
    memcpy(to, from, n);
    to[n] = 0;
}

static const char *file_name(const char *path)
{
    const char *name = path;
    for (const char *p = path; *p; p++)
        if ((*p == '/' || *p == '\\') && p[1]) name = p + 1;
    return name;
}

void *SHGetFileInfo(const char *path, uint32_t attributes, SHFILEINFOA *info, uint32_t size, uint32_t flags)
{
    struct stat st;
    const char *name, *dot;
    char type[80];
    size_t n = 0;

    if (path == NULL) return NULL;
    if (!(flags & SHGFI_USEFILEATTRIBUTES))
    {
        if (stat(path, &st) != 0) return NULL;
        attributes = S_ISDIR(st.st_mode) ? FILE_ATTRIBUTE_DIRECTORY : FILE_ATTRIBUTE_NORMAL;
        if (!(st.st_mode & S_IWUSR)) attributes |= FILE_ATTRIBUTE_READONLY;
    }
    if (info == NULL || size < sizeof(SHFILEINFOA)) return NULL;

    memset(info, 0, sizeof(SHFILEINFOA));
    name = file_name(path);
    if (flags & SHGFI_DISPLAYNAME) copy(info->szDisplayName, sizeof info->szDisplayName, name);
    if (flags & SHGFI_ATTRIBUTES) info->dwAttributes = attributes;
    if (flags & SHGFI_TYPENAME)
    {
        if (attributes & FILE_ATTRIBUTE_DIRECTORY)
            copy(info->szTypeName, sizeof info->szTypeName, "Složka souborů");
        else
        {
            dot = strrchr(name, '.');
            n = strlen(strcpy(type, "Soubor"));
            if (dot != NULL && dot[1])
            {
                type[n++] = ' ';
                for (dot++; *dot && n < sizeof type - 1; dot++) type[n++] = (char)toupper((unsigned char)*dot);
                type[n] = 0;
            }
            copy(info->szTypeName, sizeof info->szTypeName, type);
        }
    }
    return (void *)1;
}
