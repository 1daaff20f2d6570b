; The six argument lists of TalmeDexCalculateLists, in the order that the plug-in reads them.
; Coordinates are Y X in metres; P1..P4 are adjusted, F1..F4 are fixed.
; 1. offsets: ("From" "To" "M" Ratz Nitzav)
(("F1" "P2" "P1" 39.394 -15.756)
 ("F2" "P3" "P2" 39.382 -15.752)
 ("F4" "P1" "P4" 39.395 -15.754)
 ("F3" "P4" "P3" 39.382 -15.767))
; 2. distances: ("From" "To" Dist)
(("F1" "P1" 42.425) ("F2" "P2" 42.429) ("F3" "P3" 42.425) ("F4" "P4" 42.425)
 ("P1" "P2" 39.994) ("P2" "P3" 39.999) ("P3" "P4" 40.007) ("P4" "P1" 40.003)
 ("F1" "P4" 76.164) ("F2" "P3" 76.159))
; 3. points to adjust, with approximate coordinates: ("Point_ID" "Point_Name" Y X)
(("P1" "P1" 1029.73 2029.86) ("P2" "P2" 1070.09 2029.99)
 ("P3" "P3" 1070.16 2069.81) ("P4" "P4" 1030.09 2070.12))
; 4. fixed points: ("Point_ID" "Point_Name" Y X)
(("F1" "F1" 1000.0 2000.0) ("F2" "F2" 1100.0 2000.0)
 ("F3" "F3" 1100.0 2100.0) ("F4" "F4" 1000.0 2100.0))
; 5. const_1 const_2 const_3 relativeE_1 relativeE_2 relativeE_3 delta_DX iterationsNumber
;    scalar1 scalar2 a1 b1 a2 b2 calc_option Area_coff
((0.01 0.01 0.01 0.0001 0.0001 0.0001 0.0001 10 1.0 1.0 0.8 0.002 0.3 0.005 2 1.0))
; 6. parcels: ("Parcel_ID" "Parcel_Name" LegalArea Area countOfPoints (("Point_ID" "Point_Name" Radius) ...))
(("G1" "Parcel 1" 1600.0 1610.23 4 (("P1" "P1" 0.0) ("P2" "P2" 0.0) ("P3" "P3" 0.0) ("P4" "P4" 0.0))))
