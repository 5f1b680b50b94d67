/* Stand-in for the Visual FoxPro ODBC driver ("Microsoft Visual FoxPro Driver"), for unixODBC.
 * It answers only what System.Data.Odbc asks for FunctionClass.GetData(dbfPath, sqlString): connect with
 * SourceDB=<folder>, run "SELECT * FROM name" or "SELECT col, col FROM name" on the dBase/FoxPro table file
 * name.dbf in that folder (character, numeric, float, date and logical fields), describe the columns, fetch
 * every record (records marked deleted too, as DELETED=NO asks) and get the data. The driver manager turns the
 * wide-character calls into these ANSI ones. */
#include <sql.h>
#include <sqlext.h>
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef struct { char state[6]; char message[300]; } Diag;
typedef struct { Diag diag; char folder[1024]; } Conn;
typedef struct { char name[12]; char type; int len, dec, off; } Field;
typedef struct {
    Diag diag;
    Conn *conn;
    unsigned char *data;
    long rows, row, header, reclen;
    Field fields[255];
    int nfields, cols[255], ncols, getcol;
    long getoff;
} Stmt;

static SQLRETURN fail(Diag *d, const char *state, const char *message, const char *name)
{
    strcpy(d->state, state);
    snprintf(d->message, sizeof d->message, message, name);
    return SQL_ERROR;
}

static void copy_out(const char *s, SQLCHAR *out, SQLLEN max, void *len, int is_small)
{
    if (out && max > 0) snprintf((char *)out, max, "%s", s);
    if (len && is_small) *(SQLSMALLINT *)len = (SQLSMALLINT)strlen(s);
    else if (len) *(SQLLEN *)len = (SQLLEN)strlen(s);
}

SQLRETURN SQL_API SQLAllocHandle(SQLSMALLINT type, SQLHANDLE input, SQLHANDLE *output)
{
    *output = type == SQL_HANDLE_STMT ? calloc(1, sizeof(Stmt)) : calloc(1, sizeof(Conn));
    if (type == SQL_HANDLE_STMT) ((Stmt *)*output)->conn = input;
    return SQL_SUCCESS;
}

SQLRETURN SQL_API SQLFreeHandle(SQLSMALLINT type, SQLHANDLE handle)
{
    if (type == SQL_HANDLE_STMT) free(((Stmt *)handle)->data);
    free(handle);
    return SQL_SUCCESS;
}

SQLRETURN SQL_API SQLSetEnvAttr(SQLHENV env, SQLINTEGER attr, SQLPOINTER value, SQLINTEGER len) { return SQL_SUCCESS; }
SQLRETURN SQL_API SQLSetConnectAttr(SQLHDBC dbc, SQLINTEGER attr, SQLPOINTER value, SQLINTEGER len) { return SQL_SUCCESS; }
SQLRETURN SQL_API SQLSetStmtAttr(SQLHSTMT stmt, SQLINTEGER attr, SQLPOINTER value, SQLINTEGER len) { return SQL_SUCCESS; }
SQLRETURN SQL_API SQLDisconnect(SQLHDBC dbc) { return SQL_SUCCESS; }
SQLRETURN SQL_API SQLRowCount(SQLHSTMT stmt, SQLLEN *count) { *count = -1; return SQL_SUCCESS; }
SQLRETURN SQL_API SQLMoreResults(SQLHSTMT stmt) { return SQL_NO_DATA; }

/* Calls between these entry points would reach the driver manager's functions of the same name, so none is made. */
SQLRETURN SQL_API SQLFreeStmt(SQLHSTMT stmt, SQLUSMALLINT option)
{
    Stmt *s = stmt;
    if (option == SQL_CLOSE) s->row = s->rows;
    if (option == SQL_DROP) { free(s->data); free(s); }
    return SQL_SUCCESS;
}

SQLRETURN SQL_API SQLGetInfo(SQLHDBC dbc, SQLUSMALLINT type, SQLPOINTER value, SQLSMALLINT max, SQLSMALLINT *len)
{
    const char *s = type == SQL_DRIVER_ODBC_VER ? "03.00" : type == SQL_DBMS_NAME ? "Visual FoxPro"
        : type == SQL_DRIVER_NAME ? "vfpodbc.so" : type == SQL_IDENTIFIER_QUOTE_CHAR ? "\"" : NULL;
    if (s) copy_out(s, value, max, len, 1);
    else if (value) memset(value, 0, max > 0 && max < 8 ? max : 4);
    if (!s && len) *len = 0;
    return SQL_SUCCESS;
}

/* SourceDB=<folder> from the connection string; everything else in it is accepted as it is. */
SQLRETURN SQL_API SQLDriverConnect(SQLHDBC dbc, SQLHWND hwnd, SQLCHAR *in, SQLSMALLINT inlen, SQLCHAR *out,
                                   SQLSMALLINT max, SQLSMALLINT *outlen, SQLUSMALLINT completion)
{
    Conn *c = dbc;
    char text[4096];
    snprintf(text, sizeof text, "%.*s", inlen == SQL_NTS ? (int)strlen((char *)in) : inlen, (char *)in);
    for (char *part = strtok(text, ";"); part; part = strtok(NULL, ";")) {
        while (isspace((unsigned char)*part)) part++;
        if (strncasecmp(part, "SourceDB=", 9) == 0) snprintf(c->folder, sizeof c->folder, "%s", part + 9);
    }
    copy_out((char *)in, out, max, outlen, 1);
    return SQL_SUCCESS;
}

/* name.dbf as written, in lower case, or in upper case */
static FILE *open_table(const char *folder, const char *table)
{
    char path[2048], name[256];
    strcpy(name, table);
    for (int pass = 0; pass < 3; pass++) {
        for (char *p = name; *p && pass; p++) *p = pass == 1 ? tolower((unsigned char)*p) : toupper((unsigned char)*p);
        snprintf(path, sizeof path, "%s/%s%s", folder, name, pass == 2 ? ".DBF" : ".dbf");
        FILE *f = fopen(path, "rb");
        if (f) return f;
    }
    return NULL;
}

/* SELECT * FROM name | SELECT col, col FROM name: reads name.dbf and picks the columns. */
SQLRETURN SQL_API SQLExecDirect(SQLHSTMT stmt, SQLCHAR *sql, SQLINTEGER len)
{
    Stmt *s = stmt;
    char text[4096], table[256], *from = NULL, *p;
    s->diag.state[0] = 0;
    snprintf(text, sizeof text, "%.*s", len == SQL_NTS ? (int)strlen((char *)sql) : (int)len, (char *)sql);
    for (p = text; *p && !from; p++)
        if (strncasecmp(p, "FROM", 4) == 0 && p > text && isspace((unsigned char)p[-1]) && (isspace((unsigned char)p[4]) || !p[4])) from = p;
    if (strncasecmp(text, "SELECT", 6) != 0 || !from || sscanf(from + 4, " %255[^; \t\r\n]", table) != 1)
        return fail(&s->diag, "42000", "Syntax error: %s", text);
    *from = 0;

    free(s->data);
    s->data = NULL;
    FILE *f = open_table(s->conn->folder, table);
    if (!f) return fail(&s->diag, "42S02", "File '%s.dbf' does not exist.", table);
    fseek(f, 0, SEEK_END);
    long size = ftell(f);
    rewind(f);
    s->data = malloc(size + 1);
    size = (long)fread(s->data, 1, size, f);
    fclose(f);
    unsigned char *d = s->data;
    s->rows = d[4] | d[5] << 8 | d[6] << 16 | (long)d[7] << 24;
    s->header = d[8] | d[9] << 8;
    s->reclen = d[10] | d[11] << 8;
    if (s->header + s->rows * s->reclen > size) s->rows = s->reclen ? (size - s->header) / s->reclen : 0;
    s->nfields = 0;
    for (long at = 32, off = 1; at + 32 <= s->header && d[at] != 0x0D && s->nfields < 255; at += 32) {
        Field *fd = &s->fields[s->nfields++];
        memcpy(fd->name, d + at, 11);
        fd->name[11] = 0;
        fd->type = d[at + 11];
        fd->len = d[at + 16];
        fd->dec = d[at + 17];
        fd->off = off;
        off += fd->len;
    }

    s->ncols = 0;
    char *list = text + 6;
    while (isspace((unsigned char)*list)) list++;
    if (*list == '*')
        for (int i = 0; i < s->nfields; i++) s->cols[s->ncols++] = i;
    else
        for (p = strtok(list, ","); p && s->ncols < 255; p = strtok(NULL, ",")) {
            while (isspace((unsigned char)*p)) p++;
            for (char *e = p + strlen(p); e > p && isspace((unsigned char)e[-1]);) *--e = 0;
            int i = 0;
            while (i < s->nfields && strcasecmp(s->fields[i].name, p) != 0) i++;
            if (i == s->nfields) return fail(&s->diag, "42S22", "SQL: Column '%s' is not found.", p);
            s->cols[s->ncols++] = i;
        }
    s->row = -1;
    return SQL_SUCCESS;
}

SQLRETURN SQL_API SQLNumResultCols(SQLHSTMT stmt, SQLSMALLINT *count) { *count = ((Stmt *)stmt)->ncols; return SQL_SUCCESS; }

static SQLSMALLINT sql_type(const Field *f)
{
    return f->type == 'N' || f->type == 'F' ? SQL_NUMERIC : f->type == 'D' ? SQL_TYPE_DATE : f->type == 'L' ? SQL_BIT : SQL_CHAR;
}

static SQLLEN col_size(const Field *f) { return f->type == 'D' ? 10 : f->type == 'L' ? 1 : f->len; }

SQLRETURN SQL_API SQLColAttribute(SQLHSTMT stmt, SQLUSMALLINT col, SQLUSMALLINT field, SQLPOINTER chars,
                                  SQLSMALLINT max, SQLSMALLINT *len, SQLLEN *number)
{
    Stmt *s = stmt;
    const Field *f = &s->fields[s->cols[col - 1]];
    SQLLEN n = 0;
    switch (field) {
    case SQL_DESC_NAME: case SQL_COLUMN_NAME: case SQL_DESC_LABEL: case SQL_DESC_BASE_COLUMN_NAME:
        copy_out(f->name, chars, max, len, 1);
        return SQL_SUCCESS;
    case SQL_DESC_TYPE: case SQL_DESC_CONCISE_TYPE: n = sql_type(f); break;
    case SQL_DESC_LENGTH: case SQL_DESC_OCTET_LENGTH: case SQL_DESC_PRECISION: case SQL_COLUMN_PRECISION: n = col_size(f); break;
    case SQL_DESC_SCALE: case SQL_COLUMN_SCALE: n = f->dec; break;
    case SQL_DESC_NULLABLE: n = SQL_NULLABLE; break;
    case SQL_DESC_UPDATABLE: n = SQL_ATTR_READWRITE_UNKNOWN; break;
    }
    if (number) *number = n;
    return SQL_SUCCESS;
}

SQLRETURN SQL_API SQLFetch(SQLHSTMT stmt)
{
    Stmt *s = stmt;
    if (s->row + 1 >= s->rows) return SQL_NO_DATA;
    s->row++;
    s->getcol = 0;
    return SQL_SUCCESS;
}

/* The field's text as FoxPro keeps it: numbers and dates trimmed (blank is NULL), logicals as 1 or 0. */
static int field_text(Stmt *s, const Field *f, char *out)
{
    const char *raw = (char *)s->data + s->header + s->row * s->reclen + f->off;
    int start = 0, end = f->len;
    if (f->type == 'C') { memcpy(out, raw, end); out[end] = 0; return 1; }
    while (start < end && raw[start] == ' ') start++;
    while (end > start && raw[end - 1] == ' ') end--;
    sprintf(out, "%.*s", end - start, raw + start);
    if (f->type == 'L') {
        if (!strchr("TtYyFfNn", out[0]) || !out[0]) return 0;
        strcpy(out, strchr("TtYy", out[0]) ? "1" : "0");
    }
    return out[0] != 0;
}

SQLRETURN SQL_API SQLGetData(SQLHSTMT stmt, SQLUSMALLINT col, SQLSMALLINT ctype, SQLPOINTER value, SQLLEN max, SQLLEN *ind)
{
    Stmt *s = stmt;
    const Field *f = &s->fields[s->cols[col - 1]];
    char text[300];
    if (s->getcol != col) { s->getcol = col; s->getoff = 0; }
    else if (s->getoff < 0) return SQL_NO_DATA;
    if (!field_text(s, f, text)) { if (ind) *ind = SQL_NULL_DATA; s->getoff = -1; return SQL_SUCCESS; }
    switch (ctype) {
    case SQL_C_CHAR: case SQL_C_WCHAR: {
        int unit = ctype == SQL_C_WCHAR ? sizeof(SQLWCHAR) : 1;
        if (f->type == 'D') {
            char date[12];
            snprintf(date, sizeof date, "%.4s-%.2s-%.2s", text, text + 4, text + 6);
            strcpy(text, date);
        }
        long left = (long)strlen(text) - s->getoff, room = max / unit - 1, n = left < room ? left : room;
        if (n < 0) n = 0;
        for (long i = 0; i < n && value; i++) {
            unsigned char ch = text[s->getoff + i];
            if (unit == 1) ((char *)value)[i] = ch; else ((SQLWCHAR *)value)[i] = ch;
        }
        if (value && max >= unit) { if (unit == 1) ((char *)value)[n] = 0; else ((SQLWCHAR *)value)[n] = 0; }
        if (ind) *ind = left * unit;
        s->getoff += n;
        if (n < left) { strcpy(s->diag.state, "01004"); strcpy(s->diag.message, "String data, right truncated"); return SQL_SUCCESS_WITH_INFO; }
        s->getoff = -1;
        return SQL_SUCCESS;
    }
    case SQL_C_BIT: *(SQLCHAR *)value = (SQLCHAR)atoi(text); if (ind) *ind = 1; break;
    case SQL_C_TYPE_DATE: {
        DATE_STRUCT date = { 0, 0, 0 };
        sscanf(text, "%4hd%2hu%2hu", &date.year, &date.month, &date.day);
        *(DATE_STRUCT *)value = date;
        if (ind) *ind = sizeof date;
        break;
    }
    default:
        return fail(&s->diag, "07006", "Restricted data type attribute violation (C type %s)", "not served");
    }
    s->getoff = -1;
    return SQL_SUCCESS;
}

/* The statement's (or connection's) error, once; the driver manager asks for it this way. */
SQLRETURN SQL_API SQLError(SQLHENV env, SQLHDBC dbc, SQLHSTMT stmt, SQLCHAR *state, SQLINTEGER *native,
                           SQLCHAR *message, SQLSMALLINT max, SQLSMALLINT *len)
{
    Diag *d = stmt ? stmt : dbc;
    if (!d || !d->state[0]) return SQL_NO_DATA;
    if (state) strcpy((char *)state, d->state);
    if (native) *native = 0;
    copy_out(d->message, message, max, len, 1);
    d->state[0] = 0;
    return SQL_SUCCESS;
}
