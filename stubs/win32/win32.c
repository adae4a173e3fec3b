/*
 * Stand-in for the Windows calls that MimeTro's PermissionCheck.CheckFileAccess makes
 * (kernel32's GetVersionEx, GetVolumeInformation and CloseHandle, advapi32's GetFileSecurity,
 * DuplicateToken, MapGenericMask and AccessCheck), for Mono on Linux, where MimeTro.dll.config
 * maps those DLLs here. Each answers as Windows does for the same call: an NT platform; a volume
 * that keeps persistent ACLs; a self-relative security descriptor built from the file's owner,
 * group and mode (the size needed and error 122 first), or a failure for a file this process
 * cannot read; an impersonation token duplicated from the identity's primary token; generic
 * rights mapped to specific ones; and an access check that fails, granting nothing, when given
 * a token that is not an impersonation token or a generic right that is not mapped.
 */
#include <errno.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

#define ERROR_ACCESS_DENIED 5
#define ERROR_INSUFFICIENT_BUFFER 122
#define ERROR_GENERIC_NOT_MAPPED 1360
#define ERROR_NO_IMPERSONATION_TOKEN 1309
#define FS_CASE_SENSITIVE 0x1
#define FS_CASE_IS_PRESERVED 0x2
#define FS_PERSISTENT_ACLS 0x8
#define GENERIC_BITS 0xF0000000u

typedef struct {
    int dwOSVersionInfoSize, dwMajorVersion, dwMinorVersion, dwBuildNumber, dwPlatformId;
    char szCSDVersion[128];
} OSVERSIONINFO;

int GetVersionEx(OSVERSIONINFO *info)
{
    info->dwMajorVersion = 6;
    info->dwMinorVersion = 1;
    info->dwBuildNumber = 7601;
    info->dwPlatformId = 2; /* VER_PLATFORM_WIN32_NT */
    info->szCSDVersion[0] = 0;
    return 1;
}

int GetVolumeInformation(const char *root, char *name, int nameSize, int *serial, int *maxComponent,
                         int *flags, char *fsName, int fsNameSize)
{
    if (name && nameSize > 0) name[0] = 0;
    if (fsName && fsNameSize > 0) fsName[0] = 0;
    *serial = 0;
    *maxComponent = 255;
    *flags = FS_CASE_SENSITIVE | FS_CASE_IS_PRESERVED | FS_PERSISTENT_ACLS;
    return 1;
}

/* Self-relative descriptor: header, owner SID S-1-22-1-uid, group SID S-1-22-2-gid, and a DACL
 * with one ACCESS_ALLOWED_ACE giving the owner the rights its mode bits allow. */
#define SID_SIZE 16
#define ACE_SIZE (8 + SID_SIZE)
#define DESCRIPTOR_SIZE (20 + 2 * SID_SIZE + 8 + ACE_SIZE)

static void put16(unsigned char *p, unsigned v) { p[0] = v; p[1] = v >> 8; }
static void put32(unsigned char *p, unsigned v) { put16(p, v); put16(p + 2, v >> 16); }
static unsigned get32(const unsigned char *p) { return p[0] | p[1] << 8 | p[2] << 16 | (unsigned)p[3] << 24; }

static void put_sid(unsigned char *p, unsigned kind, unsigned id)
{
    p[0] = 1; p[1] = 2;                                   /* revision, sub-authorities */
    memset(p + 2, 0, 5); p[7] = 22;                       /* authority 22: Unix ids */
    put32(p + 8, kind);
    put32(p + 12, id);
}

int GetFileSecurity(const char *file, int requested, unsigned char *sd, int length, int *needed)
{
    struct stat st;
    if (access(file, R_OK) != 0 || stat(file, &st) != 0) {
        errno = ERROR_ACCESS_DENIED;
        return 0;
    }
    *needed = DESCRIPTOR_SIZE;
    if (sd == NULL || length < DESCRIPTOR_SIZE) {
        errno = ERROR_INSUFFICIENT_BUFFER;
        return 0;
    }
    unsigned rights = 0x00020000 | 0x00100000 | 0x80;     /* READ_CONTROL, SYNCHRONIZE, attributes */
    if (st.st_mode & S_IRUSR) rights |= 0x1 | 0x8;        /* read data, read EA */
    if (st.st_mode & S_IWUSR) rights |= 0x2 | 0x4 | 0x10 | 0x100;
    if (st.st_mode & S_IXUSR) rights |= 0x20;

    memset(sd, 0, DESCRIPTOR_SIZE);
    sd[0] = 1;                                            /* revision */
    put16(sd + 2, 0x8000 | 0x0004);                       /* SE_SELF_RELATIVE | SE_DACL_PRESENT */
    put32(sd + 4, 20);                                    /* owner */
    put32(sd + 8, 20 + SID_SIZE);                         /* group */
    put32(sd + 16, 20 + 2 * SID_SIZE);                    /* DACL */
    put_sid(sd + 20, 1, st.st_uid);
    put_sid(sd + 20 + SID_SIZE, 2, st.st_gid);
    unsigned char *acl = sd + 20 + 2 * SID_SIZE;
    acl[0] = 2;                                           /* ACL revision */
    put16(acl + 2, 8 + ACE_SIZE);
    put16(acl + 4, 1);                                    /* one ACE */
    unsigned char *ace = acl + 8;
    ace[0] = 0;                                           /* ACCESS_ALLOWED_ACE_TYPE */
    put16(ace + 2, ACE_SIZE);
    put32(ace + 4, rights);
    put_sid(ace + 8, 1, st.st_uid);
    errno = 0;
    return 1;
}

typedef struct { unsigned read, write, execute, all; } GENERIC_MAPPING;

/* A primary token is the uid that Mono's WindowsIdentity gives; its duplicates for
 * impersonation carry this bit. */
#define IMPERSONATION_TOKEN 0x40000000

int DuplicateToken(int existing, int level, int *duplicate)
{
    *duplicate = existing | IMPERSONATION_TOKEN;
    return 1;
}

int CloseHandle(int handle)
{
    return 1;
}

void MapGenericMask(unsigned *mask, const GENERIC_MAPPING *mapping)
{
    if (*mask & 0x80000000u) *mask |= mapping->read;
    if (*mask & 0x40000000u) *mask |= mapping->write;
    if (*mask & 0x20000000u) *mask |= mapping->execute;
    if (*mask & 0x10000000u) *mask |= mapping->all;
    *mask &= ~GENERIC_BITS;
}

int AccessCheck(const unsigned char *sd, int token, unsigned desired, const GENERIC_MAPPING *mapping,
                void *privileges, int *privilegesLength, unsigned *granted, int *status)
{
    *granted = 0;
    *status = 0;
    if (!(token & IMPERSONATION_TOKEN)) {
        errno = ERROR_NO_IMPERSONATION_TOKEN;
        return 0;
    }
    if (desired & GENERIC_BITS) {
        errno = ERROR_GENERIC_NOT_MAPPED;
        return 0;
    }
    const unsigned char *ace = sd + get32(sd + 16) + 8;
    unsigned allowed = get32(ace + 4);
    if ((desired & allowed) == desired) {
        *granted = desired;
        *status = 1;
    } else {
        errno = ERROR_ACCESS_DENIED;
    }
    return 1;
}
