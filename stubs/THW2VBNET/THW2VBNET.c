/*
 * THW2VBNET.dll の代用品(スタブ)。TurboHAMLOG 本体の DLL はここでは使えないので、
 * Hamlog_DLL.cs が宣言する関数のうち集計(CommonMethod.Htcall)が呼ぶものだけを持つ。
 * 本物のデータファイル形式は読まない。LogList.csv と同じ並びのテキストを読む:
 * 1行1件、カンマ区切りの0～13列目がバッファ1～14、14列目(無ければ"0")がバッファ16(フラグ)。
 * Windows 以外のビルドが libTHW2VBNET.so として jccver1.exe の横に作る。
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define HANDLES 16
#define FIELDS 15       /* バッファ1～14とフラグ */
#define FLAG_INDEX 16

typedef struct
{
    char **fields;      /* 1件 FIELDS 個 */
    int count;          /* 件数 */
    int current;        /* THW_read で読んだ件(0 は未読) */
} Db;

static Db dbs[HANDLES];

static Db *get_db(int handle)
{
    return (handle >= 0 && handle < HANDLES) ? &dbs[handle] : NULL;
}

static void close_db(Db *db)
{
    int i;
    for (i = 0; i < db->count * FIELDS; i++)
    {
        free(db->fields[i]);
    }
    free(db->fields);
    memset(db, 0, sizeof(Db));
}

int InitHamlogDLL(void)
{
    return 0;
}

/* 開けないファイル、14項目に満たない行のあるファイルは -1 */
int HamlogOpen(int handle, const char *path, int d)
{
    static char line[65536];
    Db *db = get_db(handle);
    FILE *fp;
    (void)d;

    if (db == NULL || path == NULL || (fp = fopen(path, "rb")) == NULL)
    {
        return -1;
    }
    close_db(db);
    while (fgets(line, sizeof line, fp) != NULL)
    {
        char *p = line, **rec;
        int n;
        line[strcspn(line, "\r\n")] = '\0';
        if (line[0] == '\0')
        {
            continue;
        }
        db->fields = realloc(db->fields, sizeof(char *) * FIELDS * (db->count + 1));
        rec = db->fields + db->count * FIELDS;
        memset(rec, 0, sizeof(char *) * FIELDS);
        db->count++;
        for (n = 0; n < FIELDS; n++)
        {
            char *q;
            if (p == NULL)
            {
                if (n < FIELDS - 1)
                {
                    fclose(fp);
                    close_db(db);
                    return -1;
                }
                rec[n] = strdup("0");
                break;
            }
            q = strchr(p, ',');
            if (q != NULL)
            {
                *q++ = '\0';
            }
            rec[n] = strdup(p);
            p = q;
        }
    }
    fclose(fp);
    return 0;
}

int HamlogClose(int handle, int d)
{
    Db *db = get_db(handle);
    (void)d;
    if (db == NULL)
    {
        return -1;
    }
    close_db(db);
    return 0;
}

/* 件数。QSOとマスターの区別はない(マスターは持たない) */
int dbf_rcount(int handle, int isQSO)
{
    Db *db = get_db(handle);
    (void)isQSO;
    return db != NULL ? db->count : -1;
}

/* l 件目(1から)をバッファに読む */
int THW_read(int handle, int l, int d)
{
    Db *db = get_db(handle);
    (void)d;
    if (db == NULL || l < 1 || l > db->count)
    {
        return -1;
    }
    db->current = l;
    return 0;
}

/* 読んだ件の index 番の項目を strlen バイト以内(終端を含む)で str へ写す */
int THWVB_ReadBuffer(char *str, int strlen_, int handle, int index)
{
    Db *db = get_db(handle);
    const char *s;
    int n;
    if (db == NULL || db->current == 0 || str == NULL || strlen_ < 1)
    {
        return -1;
    }
    if (index >= 1 && index < FIELDS)
    {
        s = db->fields[(db->current - 1) * FIELDS + index - 1];
    }
    else if (index == FLAG_INDEX)
    {
        s = db->fields[(db->current - 1) * FIELDS + FIELDS - 1];
    }
    else
    {
        return -1;
    }
    n = (int)strlen(s);
    if (n > strlen_ - 1)
    {
        n = strlen_ - 1;
    }
    memcpy(str, s, n);
    str[n] = '\0';
    return 0;
}
