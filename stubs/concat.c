/* Stand-in for SQL Server's concat(), which SQLite has only from 3.44: a loadable extension
   that the SQLite3 ODBC driver loads through LoadExt=. NULL arguments count as ''. */
#include <sqlite3ext.h>
SQLITE_EXTENSION_INIT1

static void concat(sqlite3_context *ctx, int argc, sqlite3_value **argv)
{
    sqlite3_str *s = sqlite3_str_new(sqlite3_context_db_handle(ctx));
    for (int i = 0; i < argc; i++) {
        const char *t = (const char *)sqlite3_value_text(argv[i]);
        if (t) sqlite3_str_appendall(s, t);
    }
    int n = sqlite3_str_length(s);
    char *r = sqlite3_str_finish(s);
    if (r) sqlite3_result_text(ctx, r, n, sqlite3_free);
    else sqlite3_result_text(ctx, "", 0, SQLITE_STATIC);
}

int sqlite3_extension_init(sqlite3 *db, char **err, const sqlite3_api_routines *api)
{
    SQLITE_EXTENSION_INIT2(api);
    return sqlite3_create_function(db, "concat", -1, SQLITE_UTF8 | SQLITE_DETERMINISTIC, 0, concat, 0, 0);
}
