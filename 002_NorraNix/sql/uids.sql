-- The tables UIDDatabase reads (one database each for the engine, the middleware and a project).
-- assettypes: the kinds of asset; value2 holds the type bits OR-ed into each id.
CREATE TABLE assettypes (
    id          integer PRIMARY KEY,
    name        text    NOT NULL,
    enginename  text    NOT NULL,
    value2      bigint  NOT NULL
);

-- assets: the named assets of each type (GUIDs).
CREATE TABLE assets (
    guid        bigint  NOT NULL,
    guidname    text    NOT NULL,
    filename    text,
    typeid      integer NOT NULL REFERENCES assettypes (id)
);

-- uids: the other named ids of each type (FUIDs).
CREATE TABLE uids (
    name            text    NOT NULL,
    value           bigint  NOT NULL,
    asset_type_id   integer NOT NULL REFERENCES assettypes (id)
);
