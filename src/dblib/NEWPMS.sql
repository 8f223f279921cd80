CREATE TABLE IF NOT EXISTS "LINE_clientdoc" (
    "Client_ID" text PRIMARY KEY,
    "Client_Secret" text,
    "Client_NAME" text,
    "REMARK" text,
    "CREATE_ID" text,
    "CREATE_DT" timestamp
);

CREATE TABLE IF NOT EXISTS "LINE_tokendoc" (
    authorize_code text,
    access_token text,
    "Client_ID" text,
    "CREATE_ID" text,
    "CREATE_DT" timestamp
);
