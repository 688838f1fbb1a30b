-- Stand-in for the sign-in service, which is not rebuilt here: the live block that it would
-- write when the demo user ADMIN signs in. Open the page with ZZLiveBlock=DEMO.
INSERT INTO ZZLIVEBLOCK VALUES ('DEMO', 'ADMIN', 'EN');
