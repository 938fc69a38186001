/* Stand-in for the Windows profile functions of kernel32 (GetPrivateProfileString,
   GetPrivateProfileInt and WritePrivateProfileString), which IniKeys calls. Windows' own kernel32
   can't be had off Windows; Mono loads this one as libkernel32.so from beside the calling
   assembly. Section and key names match ignoring case; spaces around names and values are
   trimmed. */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* Where a key stands in a file. */
struct place
{
    const char *section_end; /* after the section's last non-blank line, or NULL with no section */
    const char *line;        /* the key's line, or NULL with no key */
    const char *line_end;    /* after the key's line */
    const char *value;
    size_t value_length;
};

static char *read_file(const char *path)
{
    FILE *f = fopen(path, "rb");
    char *data;
    long n;
    if (!f)
        return NULL;
    fseek(f, 0, SEEK_END);
    n = ftell(f);
    rewind(f);
    data = malloc(n + 1);
    if (data)
        data[fread(data, 1, n, f)] = 0;
    fclose(f);
    return data;
}

static void trim(const char **start, const char **end)
{
    while (*start < *end && isspace((unsigned char)**start))
        (*start)++;
    while (*end > *start && isspace((unsigned char)(*end)[-1]))
        (*end)--;
}

static int same(const char *start, const char *end, const char *name)
{
    size_t n = strlen(name);
    return (size_t)(end - start) == n && strncasecmp(start, name, n) == 0;
}

static struct place find(const char *data, const char *section, const char *key)
{
    struct place p = { NULL, NULL, NULL, NULL, 0 };
    int inside = 0;
    const char *line = data;
    while (*line)
    {
        const char *newline = strchr(line, '\n');
        const char *next = newline ? newline + 1 : line + strlen(line);
        const char *start = line, *end = newline ? newline : next;
        trim(&start, &end);
        if (start < end && *start == '[')
        {
            const char *close = memchr(start, ']', end - start);
            const char *name = start + 1, *name_end = close ? close : end;
            trim(&name, &name_end);
            inside = same(name, name_end, section);
            if (inside)
                p.section_end = next;
        }
        else if (inside && start < end)
        {
            const char *equals = memchr(start, '=', end - start);
            p.section_end = next;
            if (equals)
            {
                const char *key_end = equals, *value = equals + 1;
                trim(&start, &key_end);
                if (same(start, key_end, key))
                {
                    trim(&value, &end);
                    p.line = line;
                    p.line_end = next;
                    p.value = value;
                    p.value_length = end - value;
                    return p;
                }
            }
        }
        line = next;
    }
    return p;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *ret, int size, const char *path)
{
    char *data = read_file(path);
    struct place p = find(data ? data : "", section, key);
    const char *value = p.line ? p.value : def;
    size_t n = p.line ? p.value_length : strlen(def);
    if (n > (size_t)size - 1)
        n = size - 1;
    memcpy(ret, value, n);
    ret[n] = 0;
    free(data);
    return (int)n;
}

int GetPrivateProfileInt(const char *section, const char *key, int def, const char *path)
{
    char value[64], *end;
    long n;
    GetPrivateProfileString(section, key, "", value, sizeof value, path);
    n = strtol(value, &end, 10);
    return end == value ? def : (int)n;
}

long WritePrivateProfileString(const char *section, const char *key, const char *val, const char *path)
{
    char *data = read_file(path);
    const char *text = data ? data : "";
    const char *newline = strstr(text, "\r\n") ? "\r\n" : "\n";
    struct place p = find(text, section, key);
    /* The key's line is replaced, else a line is added at the end of its section, else the
       section is appended at the end of the file. */
    const char *cut = p.line ? p.line : p.section_end ? p.section_end : text + strlen(text);
    const char *rest = p.line ? p.line_end : cut;
    FILE *f = fopen(path, "wb");
    if (!f)
    {
        free(data);
        return 0;
    }
    fwrite(text, 1, cut - text, f);
    if (cut > text && cut[-1] != '\n')
        fputs(newline, f);
    if (!p.section_end)
        fprintf(f, "[%s]%s", section, newline);
    fprintf(f, "%s=%s%s", key, val, newline);
    fputs(rest, f);
    free(data);
    return fclose(f) == 0;
}
