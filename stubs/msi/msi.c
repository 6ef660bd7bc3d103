/* Stand-in for msi.dll (Windows Installer) on Linux, built by gcc as libmsi.so.
 * There is no Windows Installer here: no product is installed, no package or record can be opened.
 * Every function answers as Windows Installer does for an unknown product, file or handle, so that
 * the callers' own fallbacks run (018 Dialog.Win32.Msi and PCD*, 017, 019, 023).
 * Strings arrive as UTF-8 (Mono marshals "Ansi" strings so on Unix). */
#include <stddef.h>
#include <sys/stat.h>

#define ERROR_SUCCESS 0
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_HANDLE 6
#define ERROR_INVALID_PARAMETER 87
#define ERROR_OPEN_FAILED 110
#define ERROR_FILE_INVALID 1006
#define ERROR_UNKNOWN_PRODUCT 1605
#define INSTALLSTATE_INVALIDARG (-2)
#define INSTALLSTATE_UNKNOWN (-1)
#define MSI_NULL_INTEGER ((int)0x80000000)

typedef void *MSIHANDLE;

/* Installed products: none. */
int MsiQueryProductState(const char *product)
{
    return product == NULL ? INSTALLSTATE_INVALIDARG : INSTALLSTATE_UNKNOWN;
}

int MsiGetProductInfo(const char *product, const char *property, char *value, int *valueLength)
{
    if (product == NULL || property == NULL) return ERROR_INVALID_PARAMETER;
    return ERROR_UNKNOWN_PRODUCT;
}

int MsiGetComponentPath(const char *product, const char *component, char *path, int *pathLength)
{
    if (product == NULL || component == NULL) return INSTALLSTATE_INVALIDARG;
    return INSTALLSTATE_UNKNOWN;
}

int MsiOpenProduct(const char *product, MSIHANDLE *handle)
{
    return ERROR_UNKNOWN_PRODUCT;
}

/* Files: none carries a Windows version resource. */
int MsiGetFileVersion(const char *file, char *version, int *versionLength, char *language, int *languageLength)
{
    struct stat st;
    if (file == NULL) return ERROR_INVALID_PARAMETER;
    if (stat(file, &st) != 0) return ERROR_FILE_NOT_FOUND;
    return ERROR_FILE_INVALID;
}

/* Packages, views, records, summary information: nothing can be opened, so every handle is invalid. */
int MsiOpenDatabase(const char *path, const char *persist, MSIHANDLE *handle) { return ERROR_OPEN_FAILED; }
int MsiDatabaseOpenView(MSIHANDLE db, const char *query, MSIHANDLE *view) { return ERROR_INVALID_HANDLE; }
int MsiDatabaseCommit(MSIHANDLE db) { return ERROR_INVALID_HANDLE; }
int MsiViewExecute(MSIHANDLE view, MSIHANDLE record) { return ERROR_INVALID_HANDLE; }
int MsiViewFetch(MSIHANDLE view, MSIHANDLE *record) { return ERROR_INVALID_HANDLE; }
int MsiViewModify(MSIHANDLE view, int mode, MSIHANDLE record) { return ERROR_INVALID_HANDLE; }
int MsiViewClose(MSIHANDLE view) { return ERROR_INVALID_HANDLE; }
MSIHANDLE MsiCreateRecord(unsigned int count) { return NULL; }
int MsiRecordGetString(MSIHANDLE record, unsigned int field, char *value, int *valueLength) { return ERROR_INVALID_HANDLE; }
int MsiRecordGetInteger(MSIHANDLE record, unsigned int field) { return MSI_NULL_INTEGER; }
int MsiRecordSetString(MSIHANDLE record, unsigned int field, const char *value) { return ERROR_INVALID_HANDLE; }
int MsiRecordSetStream(MSIHANDLE record, unsigned int field, const char *path) { return ERROR_INVALID_HANDLE; }
int MsiRecordSetInteger(MSIHANDLE record, unsigned int field, int value) { return ERROR_INVALID_HANDLE; }
int MsiRecordClearData(MSIHANDLE record) { return ERROR_INVALID_HANDLE; }
int MsiGetSummaryInformation(MSIHANDLE db, const char *path, unsigned int updateCount, MSIHANDLE *info) { return ERROR_INVALID_HANDLE; }
int MsiSummaryInfoPersist(MSIHANDLE info) { return ERROR_INVALID_HANDLE; }
int MsiSummaryInfoSetProperty(MSIHANDLE info, unsigned int property, unsigned int type, int value, void *time, const char *text) { return ERROR_INVALID_HANDLE; }
int MsiSummaryInfoGetProperty(MSIHANDLE info, unsigned int property, unsigned int *type, int *value, void *time, char *text, int *textLength) { return ERROR_INVALID_HANDLE; }
int MsiCloseHandle(MSIHANDLE handle) { return handle == NULL ? ERROR_SUCCESS : ERROR_INVALID_HANDLE; }
