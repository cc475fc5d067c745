#!/usr/bin/env python3
"""Sample data for trying HistorianInterface on the stand-ins (see README).

make-sample.py DIR          makes DIR/historian (a historian store for this machine's name: a few
                            tags with three days of 15-minute values, one with uncertain and bad
                            quality, one Sys tag) and DIR/psql (a Pervasive stand-in root with an
                            empty ALLMAXHISTORIAN and the Operator10 database PLANT1, whose licence
                            database holds no valid key).
make-sample.py DIR link     adds one link (tag FIT101 to PLANT1 data_wwt:Influent:Flow, hourly
                            average, auto collect) to ALLMAXHISTORIAN's Links table, which the
                            program creates at its first start.
"""
import datetime, math, os, socket, sqlite3, sys

root = os.path.abspath(sys.argv[1])
psql = os.path.join(root, "psql")


def database(name, *statements):
    os.makedirs(os.path.join(psql, name.lower()), exist_ok=True)
    db = sqlite3.connect(os.path.join(psql, name.lower(), "data.db"))
    for s in statements:
        db.execute(s[0], s[1:]) if isinstance(s, tuple) else db.execute(s)
    db.commit()
    db.close()


if sys.argv[2:] == ["link"]:
    database("ALLMAXHISTORIAN", ("INSERT INTO Links (HistorianType, HistorianServer, HistorianTag, DatabaseServer, DatabaseName, FacDir, FacName, "
                                 "LocName, ParName, FLPIsHourly, Resolution, SummaryType, AutoCollect) VALUES (2, ?, 'FIT101', 'localhost', "
                                 "'PLANT1', 'data_wwt', 'Treatment Plant', 'Influent', 'Flow', 1, 60, 1, 1)", socket.gethostname().split(".")[0].upper()))
    sys.exit(0)

# historian store: this machine's name is the server the program logs in to by default
store = os.path.join(root, "historian", socket.gethostname().split(".")[0])
os.makedirs(store, exist_ok=True)
tags = [("FIT101", "Influent flow", "Float64", "m3/h"), ("LIT201", "Basin level", "Float32", "m"),
        ("TIT301", "Effluent temperature", "Int32", "C"), ("SysTimeSec", "System time, seconds", "Int32", "s")]
with open(os.path.join(store, "tags.csv"), "w") as f:
    f.write("TagName,Description,DataType,EngineeringUnit\n")
    f.writelines(",".join(t) + "\n" for t in tags)
start = datetime.datetime.combine(datetime.date.today() - datetime.timedelta(days=3), datetime.time())
now = datetime.datetime.utcnow()
for n, (tag, *_) in enumerate(tags):
    with open(os.path.join(store, tag + ".csv"), "w") as f:
        f.write("UtcTimestamp,Value,OpcQuality\n")
        t, i = start, 0
        while t <= now:
            value = 100 * (n + 1) + 10 * math.sin(i / 8)
            quality = 192
            if tag == "LIT201" and i % 10 == 3:
                quality = 64   # uncertain
            if tag == "LIT201" and i % 10 == 7:
                quality = 0    # bad
            f.write("%s,%.3f,%d\n" % (t.strftime("%Y-%m-%dT%H:%M:%S.000Z"), value if tag != "TIT301" else round(value), quality))
            t, i = t + datetime.timedelta(minutes=15), i + 1

# Pervasive stand-in: ALLMAXHISTORIAN (tables made by the program) and one Operator10 database
database("ALLMAXHISTORIAN")
database("PLANT1",
         "CREATE TABLE Facility (Directory VARCHAR(8), FacName VARCHAR(40))",
         "INSERT INTO Facility VALUES ('data_wwt', 'Treatment Plant')",
         "CREATE TABLE LP (FacDir VARCHAR(8), LocName VARCHAR(20), ParName VARCHAR(20), ParDecimal INTEGER, Hourly BIT, "
         "LowerLimit DOUBLE, UpperLimit DOUBLE, Protected BIT)",
         "INSERT INTO LP VALUES ('data_wwt', 'Influent', 'Flow', 1, 1, 0, 1000, 0), ('data_wwt', 'Basin', 'Level', 2, 1, 0, 500, 0), "
         "('data_wwt', 'Effluent', 'Temp', 0, 0, -10, 50, 0)",
         "CREATE TABLE data_wwt_Data (Type SMALLINT, LocName VARCHAR(20), ParName VARCHAR(20), DateTime VARCHAR(12), Value DOUBLE)",
         "CREATE TABLE data_wwt_Note (DateTime VARCHAR(12), UserName VARCHAR(40), Notes VARCHAR(255))",
         "CREATE TABLE DataNotes (FacDir VARCHAR(8), LocName VARCHAR(20), ParName VARCHAR(20), DataDateTime VARCHAR(12), "
         "UserName VARCHAR(40), NoteText VARCHAR(255))",
         "CREATE TABLE Options (OptionName VARCHAR(64), Value VARCHAR(255))",
         "INSERT INTO Options VALUES ('DbVersion', '23'), ('LicenseNum', '100001_WWT')")
database("WWT100001", "CREATE TABLE License (KeyCode VARCHAR(64))", "INSERT INTO License VALUES ('NO-VALID-KEY')")
print("export HISTORIAN_STANDIN_DIR=%s PSQL_STANDIN_DIR=%s" % (os.path.join(root, "historian"), psql))
