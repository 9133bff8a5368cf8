/*
 * Stand-in for the one kernel32 call this library makes, GetPrivateProfileString, so that the
 * code runs under Mono on Linux. It reads an INI file as Windows does: section and key names
 * match case-insensitively, a backslash in the path is a path separator, the value is trimmed,
 * the default is copied when the file, section or key is missing, at most size-1 bytes are
 * written, and the length written is returned. Built by src/WxAliLib.csproj as libkernel32.so.
 */
#include <ctype.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>

static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s)) s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1])) *--end = '\0';
    return s;
}

static int copy_out(const char *value, char *ret, int size)
{
    int n;
    if (ret == NULL || size <= 0) return 0;
    n = (int)strlen(value);
    if (n > size - 1) n = size - 1;
    memcpy(ret, value, (size_t)n);
    ret[n] = '\0';
    return n;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def,
                            char *ret, int size, const char *path)
{
    char file[4096], line[8192], *p, *eq;
    int in_section = 0;
    FILE *f;

    if (path == NULL || strlen(path) >= sizeof file) return copy_out(def ? def : "", ret, size);
    strcpy(file, path);
    for (p = file; *p; p++) if (*p == '\\') *p = '/';
    f = fopen(file, "r");
    if (f == NULL) return copy_out(def ? def : "", ret, size);

    while (fgets(line, sizeof line, f) != NULL) {
        p = line;
        if ((unsigned char)p[0] == 0xEF && (unsigned char)p[1] == 0xBB && (unsigned char)p[2] == 0xBF) p += 3;
        p = trim(p);
        if (*p == '\0' || *p == ';' || *p == '#') continue;
        if (*p == '[') {
            char *close = strchr(p, ']');
            if (close) *close = '\0';
            in_section = section != NULL && strcasecmp(trim(p + 1), section) == 0;
            continue;
        }
        eq = strchr(p, '=');
        if (!in_section || eq == NULL) continue;
        *eq = '\0';
        if (key != NULL && strcasecmp(trim(p), key) == 0) {
            fclose(f);
            return copy_out(trim(eq + 1), ret, size);
        }
    }
    fclose(f);
    return copy_out(def ? def : "", ret, size);
}
