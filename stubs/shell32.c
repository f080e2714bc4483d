/*
 * Stand-in for the Windows shell (shell32.dll), for running CommonUtils under Mono on Linux.
 * It holds SHGetKnownFolderPath alone: a few FOLDERID values map to folders under $HOME, and the
 * path comes back in a malloc'd UTF-8 buffer (under Mono, Marshal.FreeCoTaskMem is free).
 * Any other id gets E_INVALIDARG and a NULL path.
 * Build: gcc -shared -fPIC -o stubs/libshell32.so stubs/shell32.c
 * Mono loads it for "shell32.dll" when stubs/ is on LD_LIBRARY_PATH.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct
{
    unsigned int data1;
    unsigned short data2;
    unsigned short data3;
    unsigned char data4[8];
} GUID;

static const struct
{
    GUID id;
    const char *folder;
} known_folders[] = {
    /* FOLDERID_Desktop {B4BFCC3A-DB2C-424C-B029-7FE99A87C641} */
    { { 0xB4BFCC3A, 0xDB2C, 0x424C, { 0xB0, 0x29, 0x7F, 0xE9, 0x9A, 0x87, 0xC6, 0x41 } }, "Desktop" },
    /* FOLDERID_Documents {FDD39AD0-238F-46AF-ADB4-6C85480369C7} */
    { { 0xFDD39AD0, 0x238F, 0x46AF, { 0xAD, 0xB4, 0x6C, 0x85, 0x48, 0x03, 0x69, 0xC7 } }, "Documents" },
    /* FOLDERID_Downloads {374DE290-123F-4565-9164-39C4925E467B} */
    { { 0x374DE290, 0x123F, 0x4565, { 0x91, 0x64, 0x39, 0xC4, 0x92, 0x5E, 0x46, 0x7B } }, "Downloads" },
    /* FOLDERID_RoamingAppData {3EB685DB-65F9-4CF6-A03A-E3EF65729F3D} */
    { { 0x3EB685DB, 0x65F9, 0x4CF6, { 0xA0, 0x3A, 0xE3, 0xEF, 0x65, 0x72, 0x9F, 0x3D } }, ".config" },
    /* FOLDERID_LocalAppData {F1B32785-6FBA-4FCF-9D55-7B8E7F157091} */
    { { 0xF1B32785, 0x6FBA, 0x4FCF, { 0x9D, 0x55, 0x7B, 0x8E, 0x7F, 0x15, 0x70, 0x91 } }, ".local/share" },
};

#define E_INVALIDARG ((int)0x80070057)
#define E_OUTOFMEMORY ((int)0x8007000E)

int SHGetKnownFolderPath(const GUID *folder_id, unsigned int flags, void *token, char **path)
{
    const char *home = getenv("HOME");
    size_t i;

    (void)flags;
    (void)token;
    *path = NULL;
    for (i = 0; i < sizeof(known_folders) / sizeof(known_folders[0]); i++)
    {
        if (memcmp(folder_id, &known_folders[i].id, sizeof(GUID)) == 0)
        {
            size_t size;

            if (home == NULL)
                home = "";
            size = strlen(home) + strlen(known_folders[i].folder) + 2;
            *path = malloc(size);
            if (*path == NULL)
                return E_OUTOFMEMORY;
            snprintf(*path, size, "%s/%s", home, known_folders[i].folder);
            return 0;
        }
    }
    return E_INVALIDARG;
}
