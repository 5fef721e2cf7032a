/* Sustituto del controlador ODBC de IBM y del servidor Informix: un controlador ODBC que pasa cada
   llamada al controlador ODBC de SQLite (libsqliteodbc), sobre una base SQLite por base de datos en datos/. */
#define _GNU_SOURCE
#include <ctype.h>
#include <dlfcn.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sql.h>

/* Database=<base> pasa a ser el fichero datos/<base>; el resto de la cadena es del servidor real. */
SQLRETURN SQL_API SQLDriverConnect(SQLHDBC dbc, SQLHWND ventana, SQLCHAR *entrada, SQLSMALLINT largo,
        SQLCHAR *salida, SQLSMALLINT maximo, SQLSMALLINT *largoSalida, SQLUSMALLINT completar) {
    SQLRETURN (*real)(SQLHDBC, SQLHWND, SQLCHAR *, SQLSMALLINT, SQLCHAR *, SQLSMALLINT, SQLSMALLINT *, SQLUSMALLINT)
        = dlsym(RTLD_NEXT, "SQLDriverConnect");
    char cadena[2048], base[256] = "";
    snprintf(cadena, sizeof cadena, "%.*s", largo == SQL_NTS ? (int)strlen((char *)entrada) : largo, entrada);
    char *p = strcasestr(cadena, "Database=");
    if (p) sscanf(p + 9, "%255[^;]", base);
    snprintf(cadena, sizeof cadena, "Database=%s/%s;NoCreat=1", DATOS, base);
    return real(dbc, ventana, (SQLCHAR *)cadena, SQL_NTS, salida, maximo, largoSalida, completar);
}

/* SQL de Informix a SQL de SQLite: SELECT FIRST n ... pasa a SELECT ... LIMIT n, y base:tabla a tabla. */
static char *traducir(SQLCHAR *sql, SQLINTEGER largo) {
    size_t n = largo == SQL_NTS ? strlen((char *)sql) : (size_t)largo;
    char *s = strndup((char *)sql, n), *t = malloc(n + 32), *d = t, limite[32] = "", comilla = 0;
    for (size_t i = 0; i < n; ) {
        char c = s[i];
        if (comilla || c == '\'' || c == '"') {
            if (c == comilla) comilla = 0;
            else if (!comilla) comilla = c;
            *d++ = s[i++];
            continue;
        }
        if (!isalpha((unsigned char)c) && c != '_') {
            *d++ = s[i++];
            continue;
        }
        size_t j = i;
        int cifras = 0;
        while (j < n && (isalnum((unsigned char)s[j]) || s[j] == '_')) j++;
        if (s[j] == ':') {
            i = j + 1;
        } else if (j - i == 5 && !strncasecmp(s + i, "FIRST", 5) && sscanf(s + j, " %31[0-9]%n", limite, &cifras) == 1) {
            i = j + cifras;
        } else {
            memcpy(d, s + i, j - i);
            d += j - i;
            i = j;
        }
    }
    sprintf(d, *limite ? " LIMIT %s" : "", limite);
    free(s);
    return t;
}

static SQLRETURN pasar(const char *nombre, SQLHSTMT stmt, SQLCHAR *sql, SQLINTEGER largo) {
    SQLRETURN (*real)(SQLHSTMT, SQLCHAR *, SQLINTEGER) = dlsym(RTLD_NEXT, nombre);
    char *traducido = traducir(sql, largo);
    SQLRETURN r = real(stmt, (SQLCHAR *)traducido, SQL_NTS);
    free(traducido);
    return r;
}

SQLRETURN SQL_API SQLExecDirect(SQLHSTMT stmt, SQLCHAR *sql, SQLINTEGER largo) {
    return pasar("SQLExecDirect", stmt, sql, largo);
}

SQLRETURN SQL_API SQLPrepare(SQLHSTMT stmt, SQLCHAR *sql, SQLINTEGER largo) {
    return pasar("SQLPrepare", stmt, sql, largo);
}
