# Drives the program that start.sh started, over HTTP, as its users do; rows are put in with
# the sqlite3 and mysql clients, all under system type TST.
import html, http.cookiejar, json, os, re, subprocess, urllib.parse, urllib.request

BASE = "http://127.0.0.1:8088/"
PAGE02 = BASE + "Modules/System_mnt/System_mnt_02.aspx"
PAGE04 = BASE + "Modules/System_mnt/System_mnt_04.aspx"
MAIN_DB = os.path.join(os.path.dirname(__file__), "..", "run", "main.db")


def client(user="tester", sysType="TST", grp="G1"):
    opener = urllib.request.build_opener(urllib.request.HTTPCookieProcessor(http.cookiejar.CookieJar()))
    if user:
        get(opener, BASE + "SignIn.axd", userId=user, sysType=sysType, grp=grp)
    return opener


def get(opener, url, **values):
    with opener.open(url + "?" + urllib.parse.urlencode(values)) as response:
        return response.read().decode()


def main_db(sql):
    return subprocess.run(["sqlite3", MAIN_DB, sql], check=True, capture_output=True, text=True).stdout


def system_db(sql):
    subprocess.run(["mysql", "sysdb", "-e", sql], check=True)


def setup_function():
    main_db("delete from SYS_INI where INI_SYSTYPE like 'TST%'")
    system_db("delete from SYS_AUTH where AUTH_SYSTYPE = 'TST'")


def put_rows(count):
    main_db(";".join("insert into SYS_INI (INI_SYSTYPE, INI_SYSNAME) values ('TST%02d', 'Name%02d')" % (i, i)
                     for i in range(count)))


def list02(opener, **values):
    return json.loads(get(opener, PAGE02, action="loadJSon", qryINI_SYSTYPE="TST", **values))


def test_open_page_02():
    page = get(client(), PAGE02)
    attrs = {name: html.unescape(value) for name, value in re.findall(r'(\w+)="([^"]*)"', page)}
    assert attrs["url"] == "/Modules/System_mnt/System_mnt_02.aspx"
    params = json.loads(attrs["params"])
    assert urllib.parse.unquote_plus(params["order"]) == " order by [INI_SYSTYPE] "
    assert urllib.parse.unquote_plus(params["column"]) == "[INI_SYSTYPE],[INI_SYSNAME],[function]"
    assert [c["field"] for c in json.loads(attrs["column"])] == ["INI_SYSTYPE", "INI_SYSNAME", "function"]
    assert json.loads(attrs["source"]) == [{"value": "Y", "text": "{l10n_Word_SYS.Yes}"},
                                           {"value": "N", "text": "{l10n_Word_SYS.No}"}]


def test_list_window_filters_and_count():
    put_rows(25)
    opener = client()
    rows = list02(opener, size=10, index=1)
    assert [r["ROWNUM"] for r in rows] == list(range(11, 21))
    assert rows[0] == {"ROWNUM": 11, "INI_SYSTYPE": "TST10", "INI_SYSNAME": "Name10",
                       "function": "{l10n_Common.edit}|||TST10"}
    assert get(opener, PAGE02, action="countJSon", qryINI_SYSTYPE="TST") == "25"
    assert get(opener, PAGE02, action="countJSon", qryINI_SYSTYPE="TST", qryINI_SYSNAME="e1") == "10"
    assert [r["INI_SYSTYPE"] for r in list02(opener, size=10, index=0, qryINI_SYSNAME="e2")] == \
        ["TST%02d" % i for i in range(20, 25)]


def test_list_column_and_order_patterns():
    put_rows(3)
    opener = client()
    # column and order come back URL-encoded, as the page's params hand them to the client
    rows = list02(opener, size=10, index=0, order=urllib.parse.quote_plus("order by [INI_SYSNAME] desc"),
                  column=urllib.parse.quote_plus("[INI_SYSNAME]"))
    assert rows == [{"ROWNUM": 1, "INI_SYSNAME": "Name02"}, {"ROWNUM": 2, "INI_SYSNAME": "Name01"},
                    {"ROWNUM": 3, "INI_SYSNAME": "Name00"}]
    rows = list02(opener, size=10, index=0, order="order by INI_SYSNAME desc; delete from SYS_INI",
                  column="INI_SYSNAME from SYS_INI --")
    assert [(r["INI_SYSTYPE"], len(r)) for r in rows] == [("TST00", 4), ("TST01", 4), ("TST02", 4)]


def test_insert_and_detail():
    opener = client()
    answer = get(opener, PAGE02, action="doInsert", txtINI_SYSTYPE="TST01", txtINI_SYSNAME="One",
                 txtINI_TIMEOUT="30", divINI_USED="Y", txtINI_LINK="http://one")
    assert json.loads(answer) == {"kind": "Info", "key": "TST01", "msg": "@l10n_Common.insertSuccess@"}
    row = json.loads(get(opener, PAGE02, action="qryDetail", value="TST01"))[0]
    assert row["INI_UPDDATE"]
    del row["INI_UPDDATE"]
    assert row == {"KEY": "TST01", "INI_SYSTYPE": "TST01", "INI_SYSNAME": "One", "INI_TIMEOUT": 30,
                   "INI_USED": "Y", "INI_LINK": "http://one", "INI_UPDUSER": "tester"}
    assert get(opener, PAGE02, action="qryDetail", value="TST99") == "{l10n_Common.noDataFound}"


def test_insert_duplicate_or_signed_out():
    put_rows(1)
    answer = json.loads(get(client(), PAGE02, action="doInsert", txtINI_SYSTYPE="TST00", txtINI_SYSNAME="Other"))
    assert answer["kind"] == "Warning" and "@l10n_Common.duplicate@" in answer["msg"]
    answer = json.loads(get(client(user=None), PAGE02, action="doInsert", txtINI_SYSTYPE="TST01"))
    assert answer["kind"] == "Stop" and answer["msg"].startswith("@l10n_Common.insertFailed@")
    assert main_db("select INI_SYSTYPE, INI_SYSNAME from SYS_INI where INI_SYSTYPE like 'TST%'") == "TST00|Name00\n"


def test_update():
    put_rows(2)
    opener = client(user="editor")
    answer = json.loads(get(opener, PAGE02, action="doUpdate", hidKEY="TST00", txtINI_SYSTYPE="TST05",
                            txtINI_SYSNAME="Five", txtINI_TIMEOUT="9", divINI_USED="N"))
    assert answer == {"kind": "Info", "key": "TST05", "msg": "@l10n_Common.updateSuccess@"}
    answer = json.loads(get(opener, PAGE02, action="doUpdate", hidKEY="TST05", txtINI_SYSTYPE="TST01",
                            txtINI_SYSNAME="Clash"))
    assert answer["kind"] == "Warning"
    assert main_db("select INI_SYSTYPE, INI_SYSNAME, INI_TIMEOUT, INI_USED, INI_UPDUSER from SYS_INI "
                   "where INI_SYSTYPE like 'TST%' order by 1") == "TST01|Name01|||\nTST05|Five|9|N|editor\n"


def test_delete():
    put_rows(2)
    answer = json.loads(get(client(), PAGE02, action="doDelete", hidKEY="TST00"))
    assert answer["kind"] == "Info"
    assert main_db("select INI_SYSTYPE from SYS_INI where INI_SYSTYPE like 'TST%'") == "TST01\n"


def test_qryGRP_SC():
    system_db("insert ignore into SYS_MOD values ('TSTM1', 'Module1'), ('TSTM2', 'Module2');"
              "insert into SYS_AUTH values ('TST', 'G1', 'TSTM1', '3', 'Beta'), ('TST', 'G1', 'TSTM2', '3', 'Alpha'),"
              "('TST', 'G2', 'TSTM1', '3', 'Other group'), ('TST', 'G1', 'TSTM1', '1', 'Other level')")
    assert get(client(), PAGE04, _method="qryGRP_SC") == "?\tTSTM2\tAlpha\tModule2\tTSTM1\tBeta\tModule1"
    assert get(client(grp="G3"), PAGE04, _method="qryGRP_SC") == "?"


def test_open_page_04():
    opener = client()
    for values in ({}, {"_isPB": "false"}):
        assert '<form method="post"' in get(opener, PAGE04, **values)
