-- Schema of the in/out board (PostgreSQL). Safe to run again: it creates what is missing only.
-- Load: PGPASSWORD=eioboard psql -h localhost -U eioboard eioboard -f schema.sql

CREATE TABLE IF NOT EXISTS statuses (
    statussys serial PRIMARY KEY,
    name text NOT NULL UNIQUE,
    status text NOT NULL,                  -- caption
    colorcode int NOT NULL,                -- ARGB
    sortorder int NOT NULL DEFAULT 0,
    isin boolean NOT NULL DEFAULT false,
    isout boolean NOT NULL DEFAULT false
);

INSERT INTO statuses (name, status, colorcode, sortorder, isin, isout) VALUES
    ('In', 'In', -16744448, 1, true, false),
    ('Out', 'Out', -65536, 2, false, true),
    ('Lunch', 'At Lunch', -23296, 3, false, false),
    ('Meeting', 'In a Meeting', -16776961, 4, false, false)
ON CONFLICT (name) DO NOTHING;

CREATE TABLE IF NOT EXISTS contacts (
    contactsys serial PRIMARY KEY,
    username text NOT NULL UNIQUE,
    password text NOT NULL,
    name text NOT NULL,
    statussys int REFERENCES statuses,
    statussince timestamp NOT NULL DEFAULT now(),
    boardaccess boolean NOT NULL DEFAULT true
);

CREATE TABLE IF NOT EXISTS futurestatuses (
    futurestatussys serial PRIMARY KEY,
    contactsys int NOT NULL REFERENCES contacts ON DELETE CASCADE,
    externalid text NOT NULL,
    startdate timestamp NOT NULL,
    enddate timestamp NOT NULL,
    statussys int NOT NULL REFERENCES statuses,
    autoreturnstatus boolean NOT NULL DEFAULT false,
    returnstatussys int NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS calendarevents (
    calendareventsys serial PRIMARY KEY,
    globalappointmentid text NOT NULL UNIQUE,
    visitorgroupsys int,
    entryid text,
    subject text,
    location text,
    startutc timestamp,
    endutc timestamp,
    currentvalue boolean,
    duration int,
    alldayevent boolean,
    isrecurring boolean,
    recurrencestate int,
    recurrencetype int,
    noofrecurrences int,
    resources text,
    requiredattendees text,
    optionalattendees text,
    calendarid text,
    calendarname text
);

CREATE TABLE IF NOT EXISTS companysettings (
    companysettingssys int PRIMARY KEY,
    disablecalendarsync boolean NOT NULL,
    futurestatusdisabled boolean NOT NULL,
    allowautofuturestatusupdate boolean NOT NULL
);

INSERT INTO companysettings VALUES (1, false, false, true) ON CONFLICT DO NOTHING;
